#!/usr/bin/env bash
# Starts and stops the stand-ins that Pelvotra Manager talks to on this machine, and starts the
# program or its tests among them. Every process started here is recorded in DIR/pids and
# stopped by its process id.
#   stubs/standins.sh start        build, start the stand-ins in ./run and the program there
#   stubs/standins.sh test         build and run every test (under Xvfb when there is no display)
#   stubs/standins.sh up DIR       start the stand-ins with DIR as the working folder
#   stubs/standins.sh down DIR     stop what 'up' started in DIR
#   stubs/standins.sh plug DIR COMn  plug a T22 device stand-in in as port COMn of DIR
#   stubs/standins.sh updates DIR PORT  the update server stand-in on 127.0.0.1:PORT, files in DIR/updates
#   stubs/standins.sh ftp DIR PORT    an anonymous, writable FTP server on 127.0.0.1:PORT, files in DIR/ftp
set -euo pipefail
STUBS=$(cd "$(dirname "$0")" && pwd)
ROOT=$(dirname "$STUBS")
APP="$ROOT/src/bin/Debug/net48/Pelvotra.Manager.exe"

# Runs a command in the background and records its process id in DIR/pids.
spawn() { local dir=$1; shift; "$@" >>"$dir/standins.out" 2>&1 & echo $! >>"$dir/pids"; }

# Xvfb on a free display number when there is no display; prints the display to use.
display() {
  local dir=$1
  if [ -n "${DISPLAY:-}" ]; then echo "$DISPLAY"; return; fi
  local n=90
  while [ -e "/tmp/.X11-unix/X$n" ] || [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
  spawn "$dir" Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp
  for _ in $(seq 50); do [ -e "/tmp/.X11-unix/X$n" ] && break; sleep 0.1; done
  echo ":$n"
}

up() {
  local dir=$1
  mkdir -p "$dir"
  dir=$(cd "$dir" && pwd)
  : >"$dir/pids"
  display "$dir" >"$dir/display"
  # WMI instances for the WMI stand-in (stubs/Management.cs).
  echo "ProcessorId=$(md5sum /etc/machine-id 2>/dev/null | cut -c1-16 | tr a-f A-F)" >"$dir/Win32_Processor.txt"
  touch "$dir/Win32_SerialPort.txt" "$dir/Win32_PnPEntity.txt"
}

# A T22 stand-in (t22device.py) on a pseudo terminal that socat links to DIR/COMn, its state in
# DIR/COMn.json, and its WMI entries, as Windows lists a plugged-in T22.
plug() {
  local dir port=$2
  dir=$(cd "$1" && pwd)
  local state="$dir/$port.json"
  [ -f "$state" ] || printf '{"imei": "3569380356438%02d"}\n' "${port#COM}" >"$state"
  spawn "$dir" socat "PTY,link=$dir/$port,rawer" "EXEC:python3 $STUBS/t22device.py $state"
  for _ in $(seq 50); do [ -e "$dir/$port" ] && break; sleep 0.1; done
  echo "Name=Pelvotra T22 USB Modem ($port)" | tee -a "$dir/Win32_SerialPort.txt" >>"$dir/Win32_PnPEntity.txt"
}

# Waits until something listens on 127.0.0.1:PORT.
listening() { for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.1; done; return 1; }

updates() {
  local dir port=$2
  dir=$(cd "$1" && pwd)
  local exe="$STUBS/UpdateServer/bin/Debug/net48/UpdateServer.exe"
  [ -f "$exe" ] || dotnet build "$STUBS/UpdateServer" -v q -nologo >/dev/null
  mkdir -p "$dir/updates/firmware"
  spawn "$dir" mono "$exe" "$dir" "$port"
  listening "$port"
}

ftp() {
  local dir port=$2
  dir=$(cd "$1" && pwd)
  mkdir -p "$dir/ftp"
  spawn "$dir" /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$port" -w -d "$dir/ftp"
  listening "$port"
}

down() {
  local dir=$1
  [ -f "$dir/pids" ] || return 0
  tac "$dir/pids" | while read -r pid; do kill "$pid" 2>/dev/null || true; done
  rm -f "$dir/pids"
}

case "${1:-}" in
  up) up "$2" ;;
  down) down "$2" ;;
  plug) plug "$2" "$3" ;;
  updates) updates "$2" "$3" ;;
  ftp) ftp "$2" "$3" ;;
  start)
    dotnet build "$ROOT/src" -v q -nologo
    dotnet build "$STUBS/UpdateServer" -v q -nologo >/dev/null
    RUN="$ROOT/run"
    down "$RUN"; mkdir -p "$RUN"; find "$RUN" -maxdepth 1 \( -type l -name "COM*" -o -name "Win32_*.txt" \) -delete
    up "$RUN"; plug "$RUN" COM5
    # What the update server offers: this program's own version, a newer T22 firmware.
    mkdir -p "$RUN/updates/firmware"
    [ -f "$RUN/updates/version.txt" ] || echo "Pelvotra Manager 2.1.0.0" >"$RUN/updates/version.txt"
    [ -f "$RUN/updates/firmware/T22_2.2.0.bin" ] || head -c 262144 /dev/urandom >"$RUN/updates/firmware/T22_2.2.0.bin"
    [ -f "$RUN/updates/firmware/countries.txt" ] || printf 'Germany\nFrance\nItaly\n' >"$RUN/updates/firmware/countries.txt"
    updates "$RUN" 8731; ftp "$RUN" 2121
    trap 'down "$RUN"' EXIT
    cd "$RUN"
    DISPLAY=$(cat display) MONO_IOMAP=all mono "$APP"
    ;;
  test)
    RUN=$(mktemp -d)
    up "$RUN"
    trap 'down "$RUN"; rm -rf "$RUN"' EXIT
    # A file dialog whose last folder is gone falls back to the desktop folder.
    DISPLAY=$(cat "$RUN/display") XDG_DESKTOP_DIR="$RUN" MONO_IOMAP=all dotnet test "$ROOT/tests/Pelvotra.Manager.Tests" --logger "console;verbosity=normal"
    ;;
  *) sed -n '2,10p' "$0"; exit 2 ;;
esac
