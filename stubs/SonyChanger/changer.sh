#!/bin/bash
# Stand-in for the Sony disc changer on RS-232 (and TCP): starts, stops, or wraps a command with it.
#   changer.sh start [--port /dev/ttySNN] [--tcp PORT] [--nak]   prints the port name to open
#   changer.sh stop [--port /dev/ttySNN]
#   changer.sh run [start options] -- COMMAND...   starts it (on a port of its own unless --port is
#       given), runs COMMAND with LD_PRELOAD, SONY_PORT, SONY_DIR and SONY_TCP_PORT set, then stops it
# A socat pseudo-terminal pair links one end at the port (default /dev/ttyS90) and hands the other to
# sony_changer.py, which answers and records. --tcp also serves 127.0.0.1:PORT (0 = a free port, see
# DIR/tcp_port); --nak answers every frame with NAK, as does DIR/nak while it exists.
# DIR is /tmp/SonyChanger/<port name>; DIR/record.txt holds every frame received, in hex, one a line.
# Programs that open the port need LD_PRELOAD=<this folder>/ptyserial.so (built here with gcc): a pty
# refuses the modem-line ioctls that Mono's SerialPort makes.
here=$(cd "$(dirname "$0")" && pwd)
verb=$1; shift
port=/dev/ttyS90 tcp= nak=
[ "$verb" = run ] && port=/dev/ttyS9$$ && tcp=0
while [ $# -gt 0 ] && [ "$1" != -- ]; do
    case $1 in
        --port) port=$2; shift ;;
        --tcp) tcp=$2; shift ;;
        --nak) nak=1 ;;
        *) echo "changer.sh: unknown option $1" >&2; exit 2 ;;
    esac
    shift
done
[ "$1" = -- ] && shift
dir=/tmp/SonyChanger/$(basename "$port")

stop() {
    for p in responder socat; do
        [ -f "$dir/$p.pid" ] && kill "$(cat "$dir/$p.pid")" 2>/dev/null
        rm -f "$dir/$p.pid"
    done
}

start() {
    stop
    mkdir -p "$dir" && rm -f "$dir/ready" "$dir/nak" "$dir/tcp_port" && : > "$dir/record.txt" || return 1
    [ -n "$nak" ] && touch "$dir/nak"
    lib=$here/ptyserial.so
    if [ ! -f "$lib" ] || [ "$here/ptyserial.c" -nt "$lib" ]; then
        gcc -shared -fPIC -O2 -o "$lib.$$" "$here/ptyserial.c" -ldl && mv "$lib.$$" "$lib" || return 1
    fi
    setsid socat pty,link="$port",rawer pty,link="$dir/changer",rawer </dev/null >"$dir/socat.log" 2>&1 &
    echo $! > "$dir/socat.pid"
    for i in $(seq 50); do [ -e "$port" ] && [ -e "$dir/changer" ] && break; sleep 0.1; done
    setsid python3 "$here/sony_changer.py" "$dir" ${tcp:+--tcp "$tcp"} </dev/null >"$dir/responder.log" 2>&1 &
    echo $! > "$dir/responder.pid"
    for i in $(seq 50); do [ -e "$dir/ready" ] && break; sleep 0.1; done
    [ -e "$dir/ready" ] || { cat "$dir"/*.log >&2; stop; return 1; }
    echo "$port"
    echo "record: $dir/record.txt; programs need LD_PRELOAD=$lib" >&2
}

case $verb in
    start) start ;;
    stop) stop ;;
    run)
        start > /dev/null || exit 1
        trap stop EXIT
        export LD_PRELOAD=$here/ptyserial.so SONY_PORT=$port SONY_DIR=$dir SONY_TCP_PORT=$(cat "$dir/tcp_port" 2>/dev/null)
        "$@" ;;
    *) echo "usage: changer.sh start|stop|run [--port /dev/ttySNN] [--tcp PORT] [--nak] [-- COMMAND...]" >&2; exit 2 ;;
esac
