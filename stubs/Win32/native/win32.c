/* Stand-in for the Windows DLLs the program calls (user32, gdi32, kernel32, shlwapi, shell32, advapi32,
   crypt32, comctl32): each export hands the call to the static method of the same name in
   Win32StandIn.dll (beside this library) inside the running Mono. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/object.h>

static __thread int last_error;

/* Called by the stand-in for the value Marshal.GetLastWin32Error reads after the call. */
void W32SetLastError(int error) { last_error = error; }

static MonoImage* stand_in(void)
{
    static char path[4096];
    static MonoDomain* domain;
    static MonoImage* image;
    MonoDomain* current = mono_domain_get();
    if (!path[0]) {
        Dl_info info;
        dladdr((void*)stand_in, &info);
        strncpy(path, info.dli_fname, sizeof path - 32);
        char* slash = strrchr(path, '/');
        strcpy(slash ? slash + 1 : path, "Win32StandIn.dll");
    }
    if (current != domain) {
        MonoAssembly* assembly = mono_domain_assembly_open(current, path);
        image = assembly ? mono_assembly_get_image(assembly) : NULL;
        domain = current;
    }
    return image;
}

static MonoObject* call(const char* cls, const char* name, int count, MonoMethod** method, void** args)
{
    MonoImage* image = stand_in();
    if (!*method && image) {
        MonoClass* klass = mono_class_from_name(image, "Win32StandIn", cls);
        if (klass) *method = mono_class_get_method_from_name(klass, name, count);
    }
    if (!*method) {
        fprintf(stderr, "Win32StandIn: no %s.%s\n", cls, name);
        return NULL;
    }
    MonoObject* exc = NULL;
    last_error = 0;
    MonoObject* result = mono_runtime_invoke(*method, NULL, args, &exc);
    if (exc) {
        MonoString* text = mono_object_to_string(exc, NULL);
        char* utf8 = text ? mono_string_to_utf8(text) : NULL;
        fprintf(stderr, "Win32StandIn: %s.%s: %s\n", cls, name, utf8 ? utf8 : "exception");
        mono_free(utf8);
        result = NULL;
    }
    errno = last_error;
    return result;
}

static int i32(MonoObject* o) { return o ? *(int*)mono_object_unbox(o) : 0; }
static void* ptr(MonoObject* o) { return o ? *(void**)mono_object_unbox(o) : NULL; }

#define CALL(cls, name, n, ...) static MonoMethod* method_; void* args_[] = { NULL, __VA_ARGS__ }; \
    MonoObject* result_ = call(#cls, #name, n, &method_, args_ + 1)
#define I(cls, name, params, n, ...) int name params { CALL(cls, name, n, __VA_ARGS__); return i32(result_); }
#define P(cls, name, params, n, ...) void* name params { CALL(cls, name, n, __VA_ARGS__); return ptr(result_); }

I(User32, AnimateWindow, (void* h, int t, unsigned f), 3, &h, &t, &f)
P(User32, BeginPaint, (void* h, void* ps), 2, &h, &ps)
I(User32, EndPaint, (void* h, void* ps), 2, &h, &ps)
I(User32, FillRect, (void* dc, void* rc, void* br), 3, &dc, &rc, &br)
P(User32, GetDC, (void* h), 1, &h)
I(User32, ReleaseDC, (void* h, void* dc), 2, &h, &dc)
P(User32, GetFocus, (void), 0)
I(User32, InvalidateRect, (void* h, void* rc, int erase), 3, &h, &rc, &erase)
I(User32, IsChild, (void* parent, void* h), 2, &parent, &h)
I(User32, IsWindow, (void* h), 1, &h)
I(User32, IsWindowVisible, (void* h), 1, &h)
P(User32, SendMessage, (void* h, unsigned msg, void* w, void* l), 4, &h, &msg, &w, &l)
I(User32, SetLayeredWindowAttributes, (void* h, unsigned key, unsigned char alpha, unsigned f), 4, &h, &key, &alpha, &f)
I(User32, SetWindowPos, (void* h, void* after, int x, int y, int cx, int cy, unsigned f), 7, &h, &after, &x, &y, &cx, &cy, &f)
I(User32, ShowWindow, (void* h, int cmd), 2, &h, &cmd)
I(User32, GetWindowLong, (void* h, int index), 2, &h, &index)
I(User32, SetWindowLong, (void* h, int index, int value), 3, &h, &index, &value)
I(User32, UpdateLayeredWindow, (void* h, void* dcDst, void* ptDst, void* size, void* dcSrc, void* ptSrc, int key, void* blend, int f),
  9, &h, &dcDst, &ptDst, &size, &dcSrc, &ptSrc, &key, &blend, &f)
I(User32, SystemParametersInfo, (unsigned action, unsigned param, void* pv, unsigned ini), 4, &action, &param, &pv, &ini)

I(Gdi32, BitBlt, (void* dst, int x, int y, int w, int h, void* src, int sx, int sy, int rop), 9, &dst, &x, &y, &w, &h, &src, &sx, &sy, &rop)
P(Gdi32, CreateCompatibleDC, (void* dc), 1, &dc)
P(Gdi32, CreatePen, (int style, int width, unsigned color), 3, &style, &width, &color)
I(Gdi32, DeleteDC, (void* dc), 1, &dc)
I(Gdi32, DeleteObject, (void* o), 1, &o)
I(Gdi32, GetObject, (void* o, int size, void* buffer), 3, &o, &size, &buffer)
P(Gdi32, GetStockObject, (int i), 1, &i)
I(Gdi32, Rectangle, (void* dc, int l, int t, int r, int b), 5, &dc, &l, &t, &r, &b)
P(Gdi32, SelectObject, (void* dc, void* o), 2, &dc, &o)

P(Kernel32, FindFirstFileW, (void* name, void* data), 2, &name, &data)
P(Kernel32, FindFirstFileExW, (void* name, int level, void* data, int op, void* filter, int f), 6, &name, &level, &data, &op, &filter, &f)
I(Kernel32, FindNextFileW, (void* h, void* data), 2, &h, &data)
I(Kernel32, FindClose, (void* h), 1, &h)
P(Kernel32, GetModuleHandleW, (void* name), 1, &name)
I(Kernel32, IsDebuggerPresent, (void), 0)
P(Kernel32, GetCurrentProcess, (void), 0)
I(Kernel32, CloseHandle, (void* h), 1, &h)
P(Kernel32, LocalFree, (void* m), 1, &m)

P(Shell, StrFormatByteSizeW, (long long n, void* buffer, int length), 3, &n, &buffer, &length)
I(Shell, SHFileOperationW, (void* op), 1, &op)

I(Security, OpenProcessToken, (void* process, unsigned access, void* token), 3, &process, &access, &token)
I(Security, GetTokenInformation, (void* token, int cls, void* info, int length, void* returned), 5, &token, &cls, &info, &length, &returned)
I(Security, CryptProtectData, (void* in, void* descr, void* entropy, void* reserved, void* prompt, int f, void* out),
  7, &in, &descr, &entropy, &reserved, &prompt, &f, &out)
I(Security, CryptUnprotectData, (void* in, void* descr, void* entropy, void* reserved, void* prompt, int f, void* out),
  7, &in, &descr, &entropy, &reserved, &prompt, &f, &out)

/* comctl32: under Mono every ImageList.Handle is -1 and names no list of images, so the drag-image
   calls find nothing to drag and fail as Windows does for an unknown list. */
int ImageList_BeginDrag(void* list, int index, int dx, int dy) { return 0; }
void ImageList_EndDrag(void) { }
int ImageList_DragEnter(void* lock, int x, int y) { return 0; }
int ImageList_DragLeave(void* lock) { return 0; }
int ImageList_DragMove(int x, int y) { return 0; }
int ImageList_Destroy(void* list) { return 0; }
int ImageList_GetIconSize(void* list, int* cx, int* cy) { return 0; }
