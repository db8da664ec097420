/* Stand-in for CamMaintenance.dll, the network and firewall tests: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(SetCamMaintenanceInfoCallback, 1)
EXPORT(GetAdapterDiagInfo, 1)
EXPORT(SearchRouter, 0)
EXPORT(CheckInternet, 0)
EXPORT(GetFwTestLocalIP, 0)
EXPORT(FwUdpBTest, 0)
EXPORT(FwUdpPTest, 0)
EXPORT(FwUpnpTest, 0)
EXPORT(FwTcpTest, 0)
EXPORT(FwXmppTest, 0)
