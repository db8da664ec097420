/*
 * Lists each camera's storage card in a read-only grid and formats a card when its row's button is
 * pressed. The view model, given this page, supplies the rows and is built, with its binding, on
 * the first read of ViewModel.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Each camera's storage card: whether it is ready, its oldest recording, and a way to format
    /// it.
    /// </summary>
    public class CameraStorageSettings : SettingsPage
    {
        private IContainer components;
        private CameraStorageSettingsViewModel m_viewModel;
        private DataGridView m_camerasGrid;

        public CameraStorageSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid's DataSource is set only here, so the grid is empty before the first read.
        /// </summary>
        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new CameraStorageSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
                    m_camerasGrid.DataSource = m_viewModel.Cameras;
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// Header clicks have RowIndex -1 and are skipped, and only the format column reacts. The
        /// bound item must be a CameraStorageInfo; when its CanFormat is false the click does
        /// nothing, though the button still shows.
        /// </summary>
        private void m_camerasGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && m_camerasGrid.Columns[e.ColumnIndex].Name == "m_formatColumn")
            {
                var cameraInfo = (CameraStorageInfo)m_camerasGrid.Rows[e.RowIndex].DataBoundItem;
                if (cameraInfo.CanFormat)
                {
                    m_viewModel.FormatSDCard(cameraInfo);
                }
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

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CameraStorageSettings));
            var layout = PageLayout.Create(this);
            this.m_camerasGrid = layout.AddWide(resources, "m_camerasGrid", new DataGridView
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Dock = DockStyle.Fill,
                Height = 300,
                ReadOnly = true,
                RowHeadersVisible = false
            });
            var columns = new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { DataPropertyName = "Name", Name = "m_nameColumn" },
                new DataGridViewTextBoxColumn { DataPropertyName = "ReadyString", Name = "m_readyColumn" },
                new DataGridViewTextBoxColumn { DataPropertyName = "OldestClipString", Name = "m_oldestClipColumn" },
                new DataGridViewButtonColumn { Name = "m_formatColumn", UseColumnTextForButtonValue = true }
            };
            foreach (var column in columns)
            {
                column.HeaderText = resources.GetString(column.Name + ".HeaderText");
                this.m_camerasGrid.Columns.Add(column);
            }
            ((DataGridViewButtonColumn)columns[3]).Text = resources.GetString("m_formatColumn.Text");
            this.m_camerasGrid.CellContentClick += new DataGridViewCellEventHandler(this.m_camerasGrid_CellContentClick);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "CameraStorageSettings";
        }
    }
}
