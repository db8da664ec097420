namespace SyriRen.Werks.Scheduler {
    /// <summary>
    ///   解析された文字列ローカライズなどのためのストロングタイプ リソースです。
    /// </summary>
    // このクラスは ResGen または Visual Studio のようなツールで StronglyTypedResourceBuilder
    // クラスより自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SchedulerResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SchedulerResources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyriRen.Werks.Scheduler.SchedulerResources", typeof(SchedulerResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このストロングタイプ リソース クラスを使用して、すべての資源引用のための現スレッドの
        ///   CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Are you sure that you want to permanently delete this schedule? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DeleteScheduleConfirmation {
            get {
                return ResourceManager.GetString("DeleteScheduleConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   New Schedule に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NewScheduleDefaultName {
            get {
                return ResourceManager.GetString("NewScheduleDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Noon に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string RulerNoonLabel {
            get {
                return ResourceManager.GetString("RulerNoonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The schedule was unable to be deleted. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleCommitDeleteProblemMessage {
            get {
                return ResourceManager.GetString("ScheduleCommitDeleteProblemMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The schedule was unable to be saved. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleCommitSaveProblemMessage {
            get {
                return ResourceManager.GetString("ScheduleCommitSaveProblemMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Confirm に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleConfirmationCaption {
            get {
                return ResourceManager.GetString("ScheduleConfirmationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Name is already taken. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleNameDuplicateError {
            get {
                return ResourceManager.GetString("ScheduleNameDuplicateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   You didn&apos;t enter a schedule name. Do you want to use name &quot;{0}&quot;? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleNameRequiredConfirmation {
            get {
                return ResourceManager.GetString("ScheduleNameRequiredConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0:HH:mm} to {3:HH:mm} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleTooltipMultipleDayTimeSpan {
            get {
                return ResourceManager.GetString("ScheduleTooltipMultipleDayTimeSpan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0:HH:mm} to {2:HH:mm} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ScheduleTooltipSingleDayTimeSpan {
            get {
                return ResourceManager.GetString("ScheduleTooltipSingleDayTimeSpan", resourceCulture);
            }
        }
    }
}
