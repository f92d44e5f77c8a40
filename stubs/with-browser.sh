#!/usr/bin/env bash
# Stand-in for the desktop's URL handler and browser: runs the command it is given with
# urlhandler.c preloaded (built here when missing), so that Process.Start(url) under Debian's
# Mono 6.8 reaches xdg-open, and with BROWSER set to curl, which follows the sign-in service's
# redirect back to the loopback listener as a browser does once the user has signed in.
set -e
here=$(cd "$(dirname "$0")" && pwd)
lib=$here/bin/urlhandler.so
if [ ! -f "$lib" ]; then
    mkdir -p "$here/bin"
    gcc -shared -fPIC -O2 -o "$lib" "$here/urlhandler.c" -ldl
fi
export LD_PRELOAD="$lib${LD_PRELOAD:+:$LD_PRELOAD}"
export BROWSER="curl -sLo /dev/null"
exec "$@"
