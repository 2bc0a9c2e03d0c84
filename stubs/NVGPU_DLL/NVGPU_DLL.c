/*
 * Stand-in for the laptop's native GPU library NVGPU_DLL.dll, for a machine without the device:
 * the 24 functions that MainWindow calls, for two cards with plain fixed readings. The current
 * offsets are the last "<card>_c_<MHz>" and "<card>_m_<MHz>" lines for the selected card in
 * gpuoc.txt in the working folder, where the gpuoccontrol.exe stand-in appends them.
 * Build: cl /LD NVGPU_DLL.c, or gcc -shared -o NVGPU_DLL.dll NVGPU_DLL.c (MinGW-w64).
 */
#include <stdio.h>

#ifdef _WIN32
#define API __declspec(dllexport) int __stdcall
#define NAME_API __declspec(dllexport) const wchar_t *__stdcall
typedef wchar_t utf16;
#define UTF16(text) L##text
#else
#include <uchar.h>
#define API int
#define NAME_API const char16_t *
typedef char16_t utf16;
#define UTF16(text) u##text
#endif

static int card;

static const int device_id[2] = { 7072, 7968 };
static const int graphics_clock[2] = { 1500, 1400 };
static const int boost_clock[2] = { 1700, 1600 };
static const int overclock_max[2] = { 2400, 2200 };
static const int memory_clock[2] = { 7000, 6000 };
static const int memory_boost[2] = { 7000, 6000 };
static const int memory_oc_max[2] = { 8000, 7000 };
static const int temperature[2] = { 55, 48 };

/* The last offset of the given kind ('c' core, 'm' memory) saved for the selected card. */
static int saved_offset(char kind)
{
    char line[64];
    char line_kind;
    int line_card, value, offset = 0;
    FILE *file = fopen("gpuoc.txt", "r");
    if (file == NULL) {
        return 0;
    }
    while (fgets(line, sizeof line, file) != NULL) {
        if (sscanf(line, "%d_%c_%d", &line_card, &line_kind, &value) == 3 && line_card == card && line_kind == kind) {
            offset = value;
        }
    }
    fclose(file);
    return offset;
}

API InitGPU_API(void) { return 0; }
NAME_API Get_GPU_name(void) { return UTF16("Stand-in GPU 1"); }
NAME_API Get_GPU_name2(void) { return UTF16("Stand-in GPU 2"); }
API Get_GPU_TotalNumber(void) { return 2; }

API Set_GPU_Number(int number)
{
    if (number != 0 && number != 1) {
        return -1;
    }
    card = number;
    return 0;
}

API Get_NVDeviceID(int number) { return device_id[number == 1]; }
API run_ReadOCinfo(void) { return 1; }
API Get_GPU_ALLInfo(void) { return 1; }
API CheckGPU_Thermal(void) { return 1; }
API Get_GPU_Graphics_Clock(void) { return graphics_clock[card] + saved_offset('c'); }
API Get_GPU_Memory_Clock(void) { return memory_clock[card] + saved_offset('m'); }
API Get_GPU_Boost_Clock(void) { return boost_clock[card]; }
API Get_GPU_Overclock_Max(void) { return overclock_max[card]; }
API Get_GPU_Memory_boost(void) { return memory_boost[card]; }
API Get_Memory_OC_max(void) { return memory_oc_max[card]; }
API Get_GPU_Temp(void) { return temperature[card]; }
API Get_GPU_defaultMaxTemp(void) { return 90; }
API Get_GPU_Volt(void) { return 812500; }
API Get_GPU_Overclock_range(void) { return saved_offset('c'); }
API Get_Memory_range(void) { return saved_offset('m'); }
API Get_GPU_Overclock_rangeMax(void) { return 200; }
API Get_GPU_Overclock_rangeMin(void) { return -100; }
API Get_Memory_range_max(void) { return 1000; }
API Get_Memory_range_min(void) { return -500; }
