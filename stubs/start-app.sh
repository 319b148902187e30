#!/usr/bin/env bash
# Starts the stand-ins: the API server in the background on 127.0.0.1, then the phone host in the
# foreground (it reads commands from standard input). The server stops when the phone host ends.
# The server keeps its accounts and tokens in the app's own data folder, so a saved login stays valid.
set -euo pipefail
cd "$(dirname "$0")/.."
url="${SOLNONEX_API_URL:-http://127.0.0.1:5000/}"
data="${XDG_DATA_HOME:-$HOME/.local/share}"
mkdir -p "$data"
dotnet build SOLNONEX.Firearm.sln -v q -nologo
dotnet run --no-build --project stubs/ApiServer -- --urls "${url%/}" --Logging:LogLevel:Default Warning \
  --StoreFile "$data/ApiServerStore.json" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "$url"; do
  kill -0 $server 2>/dev/null || { echo "the API server did not start" >&2; exit 1; }
  sleep 0.2
done
SOLNONEX_API_URL="$url" dotnet run --no-build --project stubs/PhoneHost
