/* Replacement for the two Kernel32.dll functions that ZenriRel's Timer calls
   (QueryPerformanceCounter/QueryPerformanceFrequency), on clock_gettime(CLOCK_MONOTONIC).
   Mapped from "Kernel32.dll" by ZenriRel.dll.config. Counts are nanoseconds. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
        return 0;
    *count = (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}
