#!/usr/bin/env bash
# Builds the program and its tests, then the stand-ins in stubs/, and puts them beside
# P11_Demo.exe and beside the test assembly.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/P11_Demo.Tests
dotnet build stubs/cspOJSC
for out in src/P11_Demo/bin/Debug/net48 tests/P11_Demo.Tests/bin/Debug/net48; do
    cp stubs/cspOJSC/bin/Debug/net48/cspOJSC.exe "$out/"
    gcc -shared -fPIC -O2 -o "$out/libeps2003csp11.so" stubs/eps2003csp11.c -lcrypto
done
