@echo off
rem Quaretix: the product that the installer core replacement installs and Run starts.
rem Its settings file is settings.ini and its catalog folder is Catalog, both beside this script.
cd /d "%~dp0"
title Quaretix
if not exist Catalog mkdir Catalog
echo %date% %time%>>Catalog\runs.txt
type settings.ini
echo Quaretix is running. Press a key or close this window to end it.
pause >nul
