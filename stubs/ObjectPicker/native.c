/* Stand-in for the two Windows libraries the object picker dialog reaches: ole32.dll's
 * CoCreateInstance, which Mono calls to create a COM class, and Kernel32.dll's GlobalLock and
 * GlobalUnlock. Built as libole32.so (libKernel32.so links to it), found through LD_LIBRARY_PATH.
 * CoCreateInstance hands the request to the factory that the managed stand-in registers. */
typedef int (*ClassFactory)(const void *clsid, void **object);

static ClassFactory factory;

void SetClassFactory(ClassFactory f)
{
    factory = f;
}

int CoCreateInstance(const void *clsid, void *outer, unsigned context, const void *iid, void **object)
{
    *object = 0;
    return factory ? factory(clsid, object) : (int)0x80040154; /* REGDB_E_CLASSNOTREG */
}

/* A global memory handle here is the memory itself. */
void *GlobalLock(void *memory)
{
    return memory;
}

int GlobalUnlock(void *memory)
{
    return 1;
}
