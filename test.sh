#!/usr/bin/env bash
# Builds every part, test and example, then runs every test:
# the net10.0 solution with dotnet test, and WELBEZO.Map's net48 tests with xunit.console under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Back.slnx
dotnet build tests/WELBEZO.Map.Tests/WELBEZO.Map.Tests.csproj
dotnet build examples/Map.Example/Map.Example.csproj

dotnet test Back.slnx --no-build

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/WELBEZO.Map.Tests/bin/Debug/net48/WELBEZO.Map.Tests.dll
