#!/bin/sh
# Stand-in for the install folder's appendText.bat: appends its arguments, as one line, to deleteEasySwitch.bat.
echo "$*" >> "$(dirname "$0")/deleteEasySwitch.bat"
