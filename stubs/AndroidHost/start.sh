#!/usr/bin/env bash
# The start command: builds the app, starts the backend stand-in (stubs/Backend) on a free loopback port,
# waits for it and runs the Android host (stubs/AndroidHost, which stands in for Android starting the app)
# against it, reading touches from this terminal; the backend stops when the host ends. The backend's log
# goes to $LANMERIO_DATA_DIR/backend.log (the PINs it "sends by SMS" are shown here too). Extra arguments
# go to both builds (e.g. --artifacts-path DIR).
set -euo pipefail
cd "$(dirname "$0")/../.."

dotnet build stubs/Backend/Backend.csproj -nologo -v q -tl:off -clp:ErrorsOnly "$@"
dotnet build stubs/AndroidHost/AndroidHost.csproj -nologo -v q -tl:off -clp:ErrorsOnly "$@"

port="$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
export LANMERIO_BACKEND_URL="http://127.0.0.1:$port"
export LANMERIO_DATA_DIR="${LANMERIO_DATA_DIR:-$(mktemp -d -t lanmerio-XXXXXX)}"
mkdir -p "$LANMERIO_DATA_DIR"
log="$LANMERIO_DATA_DIR/backend.log"

# In its own process group (setsid), so that stopping it stops `dotnet run` and the server it started.
setsid dotnet run --no-build --project stubs/Backend "$@" -- --urls "$LANMERIO_BACKEND_URL" </dev/null \
	> >(tee "$log" | grep --line-buffered 'SMS to' | sed -u 's/^/[Backend] /' >&2) 2>&1 &
backend=$!
trap 'kill -TERM -- "-$backend" 2>/dev/null || true; wait "$backend" 2>/dev/null || true' EXIT
trap 'exit 130' INT TERM

tries=0
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
	tries=$((tries + 1))
	if ! kill -0 "$backend" 2>/dev/null || [ "$tries" -gt 240 ]; then
		echo "The backend stand-in did not start; see $log" >&2
		exit 1
	fi
	sleep 0.25
done
echo "[Android] backend stand-in at $LANMERIO_BACKEND_URL, app data in $LANMERIO_DATA_DIR; touches: tap <view> [n] | type <view> [n] <text> | submit <view> [n] | back | home [s] | link <url> | push <url> | screen | quit (README)" >&2

set +e
dotnet run --no-build --project stubs/AndroidHost "$@"
exit $?
