@echo off
rem Starts GPUOC_APP on Windows with the stand-ins in stubs\ for the laptop's own GPU library,
rem command service, gpuoccontrol.exe, settings and curve file. Run it from an administrator prompt
rem the first time: creating the event sources needs it. NVGPU_DLL.dll is built with cl from an
rem x64 Native Tools prompt, else with MinGW-w64 gcc.
cd /d "%~dp0.."
dotnet build GPUOC_APP.sln || exit /b 1
set OUT=src\bin\Debug\net48
where cl >nul 2>nul
if %errorlevel%==0 (
    cl /nologo /LD stubs\NVGPU_DLL\NVGPU_DLL.c /Fe%OUT%\NVGPU_DLL.dll /Fo%OUT%\NVGPU_DLL.obj || exit /b 1
) else (
    gcc -shared -o %OUT%\NVGPU_DLL.dll stubs\NVGPU_DLL\NVGPU_DLL.c || exit /b 1
)
copy /y stubs\PowerBiosServer\bin\Debug\net48\PowerBiosServer.exe %OUT% || exit /b 1
copy /y stubs\gpuoccontrol\bin\Debug\net48\gpuoccontrol.exe %OUT% || exit /b 1
copy /y stubs\vf.ini %OUT% || exit /b 1
reg import stubs\hotkey.reg || exit /b 1
cd %OUT%
start "PowerBiosServer" PowerBiosServer.exe
rem The program listens for acknowledgements only if OutLog exists when it starts.
timeout /t 3 /nobreak >nul
start "" GPUOC_APP.exe
