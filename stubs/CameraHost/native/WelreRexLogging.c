/* Stand-in for WelreRexLogging.dll, the log factory registration: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(SetMeldeToLogFactory, 1)
