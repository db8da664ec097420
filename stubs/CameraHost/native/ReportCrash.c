/* Stand-in for ReportCrash.dll, the mini-dump writer: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(ReportCrash_Install, 4)
EXPORT(ReportCrash_SetMiniDumpDirectory, 1)
EXPORT(ReportCrash_ChangeGlobalOptions, 2)
EXPORT(ReportCrash_GenerateMiniDump, 4)
EXPORT(ReportCrash_GetMiniDumpDirectory, 2)
EXPORT(ReportCrash_GetMiniDumpFileNamePrefix, 2)
EXPORT(ReportCrash_GetLastMiniDumpFileFullPath, 2)
EXPORT(ReportCrash_TestCrash, 1)
