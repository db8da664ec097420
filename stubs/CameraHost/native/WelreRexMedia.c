/* Stand-in for WelreRexMedia.dll, the media object factories: the exports the program calls, handed to CameraHost.dll (see shim.h). */
#include "shim.h"

EXPORT(CreateMeldeToLiveImageParameters, 6)
EXPORT(CreateMeldeToMediaRecordingSearchResultSet, 1)
EXPORT(CreateMeldeToMediaRecordingSearchFieldCollection, 1)
EXPORT(GetMediaRecordingFileExtensionW, 1)
