#!/bin/bash
# The README's test command.
cd "$(dirname "$0")"
dotnet build tests/tests.csproj -v q && dotnet build src/POS_WEB -v q || exit 1
SITE=$(mktemp -d)
cp -r src/POS_WEB/. "$SITE"
rm -f "$SITE/App_Data/POS.db"
./start.sh 8181 9191 "$SITE" > "$SITE/site.log" 2>&1 &
trap "kill $!; rm -rf $SITE" EXIT
curl -s -o /dev/null --retry 30 --retry-connrefused --retry-delay 1 http://127.0.0.1:8181/MainPage.aspx
POS_WEB_URL=http://127.0.0.1:8181/ mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/tests.dll
