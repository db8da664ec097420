/*
 * Wraps a DiskQuota built on the given view. Changes to five of its settings mark the page dirty,
 * the quota is initialized once loading completes, and saving commits it, turning a failed commit
 * into a ModelException that carries its warning message.
 */
using System.ComponentModel;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages {
    class ComputerStorageSettingsViewModel : SettingsViewModel {

        DiskQuota m_diskQuota;

        public ComputerStorageSettingsViewModel( IDiskQuotaView view ) {
            DiskQuota = new DiskQuota( view );
            DiskQuota.PropertyChanged += DiskQuota_PropertyChanged;

        }

        /// <summary>
        /// Only these property names count as edits; other DiskQuota notifications leave IsDirty as
        /// it is.
        /// </summary>
        void DiskQuota_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
            if (e.PropertyName == "VideoPath" || 
                    e.PropertyName == "AllocationValue" || 
                    e.PropertyName == "AllowVideoTransfer" ||
                    e.PropertyName == "KeepVideoNoLongerThanSoManyDays" ||
                    e.PropertyName == "DayQuota")
                    IsDirty = true;
        }

        public DiskQuota DiskQuota {
            get { return m_diskQuota; }
            set {
                if ( m_diskQuota != value ) {
                    m_diskQuota = value;
                    RaisePropertyChangedEvent( "DiskQuota" );
                }
            }
        }

        protected override object LoadFromModel() {
            return null;
        }

        /// <summary>
        /// Initialize runs here rather than in LoadFromModel, which does nothing.
        /// </summary>
        protected override void LoadFromModelCompleted( object operationState ) {
            DiskQuota.Initialize();
            base.LoadFromModelCompleted( operationState );
        }

        protected override void SaveToModel() {
            bool success = DiskQuota.TryCommit();
            if (!success)
                throw new ModelException( "Couldn't save disk quota.", DiskQuota.WarningMessage );
        }
    }
}
