/* Stand-in for DormeRa.dll, the camera client library: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(CreateDormeRa, 3)
EXPORT(DestroyDormeRa, 0)
EXPORT(LoadDormeRaUserSettingsFile, 4)
EXPORT(RunDormeRaEventLoop, 0)
EXPORT(StopDormeRaEventLoop, 0)
