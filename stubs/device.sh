#!/usr/bin/env bash
# Starts the device stand-in (stubs/bootloader, see Bootloader.cs) behind a pseudo-terminal that
# socat links at /dev/ttyUSB0 (or at the path given as the first argument): the program then
# lists that port under Port. The stand-in logs each frame here, on standard error. Ctrl+C stops it.
set -e
cd "$(dirname "$0")"
dotnet build bootloader --nologo -v q
exec socat pty,link="${1:-/dev/ttyUSB0}",raw,echo=0 EXEC:"mono bootloader/bin/Debug/net48/Bootloader.exe"
