#!/usr/bin/env bash
# Builds the toolbox example and runs it under Mono, with the stand-in System.Drawing.Design on
# MONO_PATH and a registry of the example's own in MONO_REGISTRY_PATH.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
stub="$here/../../stubs/System.Drawing.Design"
dotnet build "$stub/System.Drawing.Design.csproj" > /dev/null
dotnet build "$here/ToolboxExample.csproj" -o "$here/bin/run" > /dev/null
MONO_PATH="$stub/bin" MONO_REGISTRY_PATH="$here/registry" mono "$here/bin/run/ToolboxExample.exe"
