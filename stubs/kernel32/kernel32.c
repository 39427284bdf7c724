/*
 * Stand-in for the Windows loader calls in kernel32.dll (LoadLibrary, GetProcAddress,
 * FreeLibrary) that SoltaVo.Windows.Framework.Unity.DynamicDllHelper makes through
 * [DllImport("kernel32.dll")]. On Linux under Mono they go to dlopen / dlsym / dlclose, so the
 * C# code stays as a Windows tool writes it. Built as libkernel32.so (Mono finds it beside the
 * program through the dllmap in SoltaVo.Windows.Framework.Unity.dll.config); see Makefile.
 */
#include <dlfcn.h>
#include <stdio.h>

void *LoadLibrary(const char *file_name)
{
    void *module = dlopen(file_name, RTLD_NOW | RTLD_LOCAL);
    if (module == NULL)
        fprintf(stderr, "kernel32 stand-in: LoadLibrary(%s): %s\n", file_name, dlerror());
    return module;
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return module == NULL ? NULL : dlsym(module, proc_name);
}

int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}
