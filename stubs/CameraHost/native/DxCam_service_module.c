/* Stand-in for DxCam_service_module.dll, the DirectShow video engine: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(CreateMeldeToDxCam, 1)
