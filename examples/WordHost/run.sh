#!/usr/bin/env bash
# Runs the add-in in WordHost (Word's part, see README.md) against the AI stand-in:
# builds the solution, starts stubs/OpenAIServer on a free loopback port, runs WordHost with
# OPENAI_BASE_URL pointing at it (under xvfb-run, or on $DISPLAY when set) and stops the stand-in.
#   examples/WordHost/run.sh [--doc FILE] [--select START-END] [--module FILE]... [--code-select MODULE:LINE[-LINE]] [CLICK]...
set -euo pipefail
root="$(cd "$(dirname "$0")/../.." && pwd)"

dotnet build "$root/BelmeTo.sln" -nologo -v q >/dev/null || { dotnet build "$root/BelmeTo.sln" -nologo -v q | grep -E ' error ' | sort -u >&2; exit 1; }
wordhost="$root/examples/WordHost/bin/Debug/net48/WordHost.exe"
server="$root/stubs/OpenAIServer/bin/Debug/net48/OpenAIServer.exe"

# A free port: nothing answers on it.
port=0
for _ in $(seq 50); do
	candidate=$((20000 + RANDOM % 40000))
	if ! (exec 9<>"/dev/tcp/127.0.0.1/$candidate") 2>/dev/null; then
		port=$candidate
		break
	fi
done
[ "$port" -ne 0 ] || { echo "run.sh: no free port found" >&2; exit 1; }
prefix="http://127.0.0.1:$port/"

# The stand-in serves until its standard input closes: it reads from the pipe held open on fd 8.
log="$(mktemp)"
exec 8> >(exec mono "$server" "$prefix" >"$log" 2>&1)
server_pid=$!
stop_server() {
	exec 8>&- || true
	sleep 0.5
	kill "$server_pid" 2>/dev/null || true
	rm -f "$log"
}
trap stop_server EXIT

for _ in $(seq 100); do
	grep -q "listening" "$log" && break
	kill -0 "$server_pid" 2>/dev/null || { cat "$log" >&2; exit 1; }
	sleep 0.1
done

export OPENAI_BASE_URL="$prefix"
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
	mono "$wordhost" "$@"
else
	xvfb-run -a mono "$wordhost" "$@"
fi
