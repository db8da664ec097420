/* Stand-in for WelreRexUtil.dll, the string list and map factories: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(CreateMeldeToStringList, 2)
EXPORT(CreateMeldeToStringMap, 2)
