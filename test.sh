#!/usr/bin/env bash
# Builds everything, starts both apps as start.sh does (PostgreSQL, databases, web servers),
# runs the tests of both apps against them and stops the web servers again.
set -euo pipefail
cd "$(dirname "$0")"
./start.sh
trap './start.sh stop' EXIT
dotnet test Aanwezigheden.slnx --no-build
