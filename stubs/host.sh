#!/bin/sh
# Stand-in host launcher: lays out the Windows host these programs expect under one folder
# ($IPIMP_HOST, default ./host): Program Files with the stand-in web remote (iPiMP) and the
# stand-in TV Server folder registered in the registry, and ProgramData. It then starts the
# given program with mono from that program's own folder, passing the other arguments on.
# Usage: stubs/host.sh PROGRAM.exe [ARGUMENTS]
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
mkdir -p "${IPIMP_HOST:-host}"
host=$(cd "${IPIMP_HOST:-host}" && pwd)
if [ ! -d "$host/Program Files" ]; then
	cp -r "$stubs/host/." "$host/"
fi
tvserver="$host/Program Files/Team MediaPortal/MediaPortal TV Server"
mkdir -p "$tvserver" "$host/ProgramData"
export MONO_IOMAP=all MONO_REGISTRY_PATH="$host/registry" PATH="$stubs:$PATH"
export PROGRAMFILES="$host/Program Files" ALLUSERSPROFILE="$host/ProgramData" AllUsersProfile="$host/ProgramData"
export USERNAME="${USERNAME:-$(id -un)}"
export UserName="$USERNAME"
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\MediaPortal TV Server\", \"InstallPath\", @\"$tvserver\");"
cd "$(dirname "$1")"
program=$(pwd)/$(basename "$1")
shift
exec mono "$program" "$@"
