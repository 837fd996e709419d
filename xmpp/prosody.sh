#!/usr/bin/env bash
# Local Jabber server for the messenger (002): Debian's prosody with prosody-modules, run with
# prosody.cfg.lua beside this script, on 127.0.0.1:5222 (plain c2s, no TLS, no s2s, no http).
#
#   xmpp/prosody.sh start   (re)starts it in the background and (re)creates the accounts
#                           alice@localhost / alice123 and bob@localhost / bob123
#   xmpp/prosody.sh stop    stops the server this script started (by its pid file)
#   xmpp/prosody.sh status  says whether it runs
#
# Data, pid file and logs live in xmpp/data (ignored by git). Needs root (or sudo) as prosody
# is run as root (run_as_root in the config). Needs: apt-get install prosody prosody-modules.
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
CFG="$HERE/prosody.cfg.lua"
DATA="$HERE/data"
PIDFILE="$DATA/prosody.pid"
LOG="$DATA/prosody.log"
ERRLOG="$DATA/prosody.err"
HOST=127.0.0.1
PORT=5222
export DORRARIA_XMPP_DIR="$HERE"

SUDO=""
if [ "$(id -u)" != 0 ]; then SUDO="sudo -E"; fi

die() { echo "prosody.sh: $*" >&2; exit 1; }

port_open() { (exec 3<>"/dev/tcp/$HOST/$PORT") 2>/dev/null; }

our_pid() {
	# Prints the pid of the server this script started, when it still runs.
	[ -s "$PIDFILE" ] || return 1
	local pid; pid="$(tr -dc 0-9 < "$PIDFILE")"
	[ -n "$pid" ] && kill -0 "$pid" 2>/dev/null || return 1
	# Make sure the pid is still a prosody (pids get reused).
	grep -qa prosody "/proc/$pid/cmdline" 2>/dev/null || return 1
	echo "$pid"
}

ctl() { $SUDO prosodyctl --config "$CFG" "$@"; }

stop_ours() {
	local pid
	if pid="$(our_pid)"; then
		$SUDO kill "$pid" 2>/dev/null || true
		for _ in $(seq 1 50); do
			kill -0 "$pid" 2>/dev/null || break
			sleep 0.2
		done
		if kill -0 "$pid" 2>/dev/null; then $SUDO kill -9 "$pid" 2>/dev/null || true; fi
		echo "prosody.sh: stopped prosody (pid $pid)"
	fi
	rm -f "$PIDFILE" 2>/dev/null || $SUDO rm -f "$PIDFILE"
}

wait_gone() {
	for _ in $(seq 1 25); do kill -0 "$1" 2>/dev/null || return 0; sleep 0.2; done
	$SUDO kill -9 "$1" 2>/dev/null || true
}

stop_system_prosody() {
	# The Debian package may have started its own prosody (all interfaces, port 5222), with
	# or without systemd. Stop it through the service system, then by its pid file, then
	# whatever prosody still listens on the port.
	local syspid="" pid
	[ -s /run/prosody/prosody.pid ] && syspid="$(tr -dc 0-9 < /run/prosody/prosody.pid)"
	if [ -n "$syspid" ] && kill -0 "$syspid" 2>/dev/null; then
		echo "prosody.sh: stopping the system prosody service (pid $syspid)"
		$SUDO service prosody stop >/dev/null 2>&1 || $SUDO systemctl stop prosody >/dev/null 2>&1 || true
		sleep 0.5
		if kill -0 "$syspid" 2>/dev/null; then
			$SUDO kill "$syspid" 2>/dev/null || true
			wait_gone "$syspid"
		fi
	fi
	for pid in $($SUDO ss -Hltnp "sport = :$PORT" 2>/dev/null | grep -o 'pid=[0-9]*' | cut -d= -f2 | sort -u); do
		if grep -qa prosody "/proc/$pid/cmdline" 2>/dev/null; then
			echo "prosody.sh: stopping another prosody that holds port $PORT (pid $pid)"
			$SUDO kill "$pid" 2>/dev/null || true
			wait_gone "$pid"
		fi
	done
}

start() {
	command -v prosody >/dev/null || die "prosody is not installed (apt-get install prosody prosody-modules)"
	[ -f "$CFG" ] || die "missing $CFG"
	stop_ours
	stop_system_prosody
	if port_open; then
		die "port $HOST:$PORT is still taken by another program; stop it first"
	fi
	mkdir -p "$DATA" "$DATA/certs"
	: > "$LOG"; : > "$ERRLOG"

	# -D: prosody forks into the background once started and writes the pid file.
	$SUDO prosody --config "$CFG" -D >"$DATA/prosody.stdout" 2>&1 || {
		cat "$DATA/prosody.stdout" >&2; die "prosody did not start; see $LOG and $ERRLOG"; }

	local ok=""
	for _ in $(seq 1 100); do
		if port_open && our_pid >/dev/null; then ok=1; break; fi
		sleep 0.2
	done
	if [ -z "$ok" ]; then
		tail -n 20 "$LOG" "$ERRLOG" >&2 || true
		die "prosody did not answer on $HOST:$PORT"
	fi

	# (Re)create the accounts with their known passwords, each time.
	local user pass
	for user in alice bob; do
		pass="${user}123"
		ctl deluser "$user@localhost" >/dev/null 2>&1 || true
		ctl register "$user" localhost "$pass" >/dev/null || die "could not create $user@localhost"
	done

	echo "prosody.sh: prosody $(prosody_version) runs on $HOST:$PORT (pid $(our_pid)), config $CFG"
	echo "prosody.sh: accounts alice@localhost/alice123 and bob@localhost/bob123; search component search.localhost"
	echo "prosody.sh: logs in $LOG and $ERRLOG"
}

prosody_version() {
	dpkg-query -W -f='${Version}' prosody 2>/dev/null || echo "?"
}

case "${1:-}" in
	start|restart) start ;;
	stop) stop_ours ;;
	status)
		if pid="$(our_pid)"; then echo "prosody.sh: running (pid $pid) on $HOST:$PORT, logs in $LOG"
		else echo "prosody.sh: not running"; exit 1; fi ;;
	*) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac
