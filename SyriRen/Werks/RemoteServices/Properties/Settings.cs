/*
 * Exposes the application-scoped web service endpoint addresses used by the remote service clients
 * through one shared Settings.Default instance. Each property reads its value by string key from
 * the settings base, so the key must match the property name exactly. The attribute default is
 * used when configuration supplies no value.
 */
namespace SyriRen.Werks.RemoteServices.Properties;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
{
	/// <summary>
	/// Synchronized wraps the single instance so reads through Default pass through a synchronized
	/// wrapper.
	/// </summary>
	private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

	public static Settings Default => defaultInstance;

	/// <summary>
	/// WebServiceUrl marks this value as a service endpoint; application scope makes it read-only
	/// at runtime.
	/// </summary>
	[global::System.Configuration.ApplicationScopedSetting]
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Configuration.DefaultSettingValue("https://services-3.example/werksservice30.asmx")]
	[global::System.Configuration.SpecialSetting(global::System.Configuration.SpecialSetting.WebServiceUrl)]
	public string RemoteServices_com_selnevik_services_3_WerksService_WerksService30 => (string)this["RemoteServices_com_selnevik_services_3_WerksService_WerksService30"];

	[global::System.Configuration.ApplicationScopedSetting]
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Configuration.DefaultSettingValue("https://services-3.example:4444/ConnectionTest.asmx")]
	[global::System.Configuration.SpecialSetting(global::System.Configuration.SpecialSetting.WebServiceUrl)]
	public string RemoteServices_com_selnevik_services_3_ConnectionTest_ConnectionTest => (string)this["RemoteServices_com_selnevik_services_3_ConnectionTest_ConnectionTest"];
}
