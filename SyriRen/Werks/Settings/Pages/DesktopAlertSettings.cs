/*
 * Edits desktop motion alerts in a grid with one row per camera, plus two numeric fields. The view
 * model, given this page, is built and bound on the first read of ViewModel. The numeric fields
 * push each change to it at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using SyriRen.Werks.Alerts;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Desktop motion alerts: on or off and the sound for each camera, the shortest motion that
    /// alerts and the time between alerts.
    /// </summary>
    public class DesktopAlertSettings : SettingsPage
    {
        private IContainer components;
        private DesktopAlertSettingsViewModel m_viewModel;
        private DataGridView m_camerasGrid;
        private NumericUpDown m_motionFilterFld;
        private NumericUpDown m_frequencyFld;

        public DesktopAlertSettings()
        {
            InitializeComponent();
        }

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new DesktopAlertSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    ControlHelpers.CreateBinding(m_motionFilterFld, "Value", m_viewModel, "MotionFilter", DataSourceUpdateMode.OnPropertyChanged);
                    ControlHelpers.CreateBinding(m_frequencyFld, "Value", m_viewModel, "Frequency", DataSourceUpdateMode.OnPropertyChanged);
                    m_camerasGrid.DataSource = m_viewModel.Cameras;
                }
                return m_viewModel;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ControlHelpers.ClearDataBindings(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The sound column stores an alert sound id, and its handlers convert between that id and
        /// the name shown. An id not in AvailableAlertSounds is shown as it is. An edited name
        /// matching no sound keeps the text the edit stored. When two sounds share a name, the
        /// first one found wins. Both numeric fields start at 0.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DesktopAlertSettings));
            var layout = PageLayout.Create(this);
            this.m_camerasGrid = layout.AddWide(resources, "m_camerasGrid", new DataGridView
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Dock = DockStyle.Fill,
                Height = 220,
                RowHeadersVisible = false
            });
            var nameColumn = new DataGridViewTextBoxColumn { DataPropertyName = "Name", Name = "m_nameColumn", ReadOnly = true };
            var enabledColumn = new DataGridViewCheckBoxColumn { DataPropertyName = "AlertsEnabled", Name = "m_alertsEnabledColumn" };
            var soundColumn = new DataGridViewComboBoxColumn
            {
                DataPropertyName = "SoundId",
                DataSource = new List<AlertSound>(AlertSounds.AvailableAlertSounds.Values),
                DisplayMember = "DisplayName",
                Name = "m_soundColumn",
                ValueMember = "Id"
            };
            foreach (var column in new DataGridViewColumn[] { nameColumn, enabledColumn, soundColumn })
            {
                column.HeaderText = resources.GetString(column.Name + ".HeaderText");
                this.m_camerasGrid.Columns.Add(column);
            }
            // Mono's combo cells neither show the DisplayMember nor store the ValueMember: the cells show the sound's
            // name, an edit starts on the cell's sound, and the name an edit stores is put back as the sound's id.
            this.m_camerasGrid.CellFormatting += (s, e) =>
            {
                AlertSound sound;
                if (e.ColumnIndex == soundColumn.Index && e.Value is string && AlertSounds.AvailableAlertSounds.TryGetValue((string)e.Value, out sound))
                    e.Value = sound.DisplayName;
            };
            this.m_camerasGrid.EditingControlShowing += (s, e) =>
            {
                var combo = e.Control as ComboBox;
                if (combo != null)
                    combo.SelectedValue = this.m_camerasGrid.CurrentCell.Value;
            };
            this.m_camerasGrid.CellEndEdit += (s, e) =>
            {
                var cell = this.m_camerasGrid[e.ColumnIndex, e.RowIndex];
                var sound = e.ColumnIndex == soundColumn.Index ? AlertSounds.AvailableAlertSounds.Values.FirstOrDefault(a => a.DisplayName == (string)cell.Value) : null;
                if (sound != null)
                    cell.Value = sound.Id;
            };
            this.m_motionFilterFld = layout.AddRow(resources, "m_motionFilterFld", new NumericUpDown { Maximum = C.MinAlertMotionMaxInSeconds });
            this.m_frequencyFld = layout.AddRow(resources, "m_frequencyFld", new NumericUpDown { Maximum = C.MaxAlertFrequencyMaxInMinutes });
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "DesktopAlertSettings";
        }
    }
}
