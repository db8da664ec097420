/* Stand-in for the vendor device host's native DLLs: the common part of every shim. An export looks itself up,
   once, in the managed stand-in CameraHost.dll beside this library (CameraHost.Exports.Find) and calls the
   function pointer it gets with the arguments it was given; the managed side declares each export with the
   program's own marshalling. Arguments are passed on as register-sized values, which keeps ints, pointers and
   small structs (up to two registers) as they came. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef intptr_t P;

static void* lookup(const char* name)
{
    static MonoMethod* find;
    MonoDomain* domain = mono_domain_get();
    if (!find)
    {
        Dl_info info;
        char path[4096];
        dladdr((void*)lookup, &info);
        snprintf(path, sizeof path - 32, "%s", info.dli_fname);
        char* slash = strrchr(path, '/');
        strcpy(slash ? slash + 1 : path, "CameraHost.dll");
        MonoAssembly* assembly = mono_domain_assembly_open(domain, path);
        MonoClass* exports = assembly ? mono_class_from_name(mono_assembly_get_image(assembly), "CameraHost", "Exports") : NULL;
        find = exports ? mono_class_get_method_from_name(exports, "Find", 1) : NULL;
        if (!find)
        {
            fprintf(stderr, "CameraHost: cannot load %s\n", path);
            abort();
        }
    }
    void* args[1] = { mono_string_new(domain, name) };
    MonoObject* exception = NULL;
    MonoObject* result = mono_runtime_invoke(find, NULL, args, &exception);
    void* function = exception ? NULL : *(void**)mono_object_unbox(result);
    if (!function)
    {
        fprintf(stderr, "CameraHost: no export %s\n", name);
        abort();
    }
    return function;
}

#define A0 (void)
#define A1 (P a)
#define A2 (P a, P b)
#define A3 (P a, P b, P c)
#define A4 (P a, P b, P c, P d)
#define A6 (P a, P b, P c, P d, P e, P f)
#define V0 ()
#define V1 (a)
#define V2 (a, b)
#define V3 (a, b, c)
#define V4 (a, b, c, d)
#define V6 (a, b, c, d, e, f)
/* EXPORT(name, n): the export name taking n register-sized arguments. */
#define EXPORT(name, n) P name A##n { static P (*function) A##n; if (!function) function = (P (*) A##n)lookup(#name); return function V##n; }
