/* Replacement for the two Kernel32.dll functions that ZenriRel's Timer calls
   (QueryPerformanceCounter/QueryPerformanceFrequency), on clock_gettime(CLOCK_MONOTONIC).
   Mapped from "Kernel32.dll" by ZenriRel.dll.config. Counts at 3,579,545 Hz, the rate of the
   PC's ACPI power-management timer that many Windows machines report. */
#include <stdint.h>
#include <time.h>

#define FREQUENCY 3579545LL

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
        return 0;
    *count = (int64_t)ts.tv_sec * FREQUENCY + (int64_t)ts.tv_nsec * FREQUENCY / 1000000000LL;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = FREQUENCY;
    return 1;
}
