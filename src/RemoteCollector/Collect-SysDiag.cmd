@echo off
rem SysDiag remote collector: run as administrator; it writes a SysDiag-remote ZIP to the Desktop.
net session >nul 2>&1
if errorlevel 1 (
    echo Right-click Collect-SysDiag.cmd and choose "Run as administrator".
    pause
    exit /b 1
)
powershell.exe -NoProfile -ExecutionPolicy Bypass -File "%~dp0Collect-SysDiag.ps1"
pause
