#!/bin/sh
# Stand-in for DordeTorAppWire.exe, the agent's user-session toast app; the host places it in InstallBinDir as DordeTorAppWire.exe.
# " <toast JSON>": appends the toast to AppWireToasts.txt beside it and exits 0.
# " IsIdleAndStateCheck <seconds>": prints "<UserNotificationState>-<is idle>", from AppWireState.txt beside it when present.
dir=$(dirname "$0")
if [ "$1" = "IsIdleAndStateCheck" ]; then
    if [ -f "$dir/AppWireState.txt" ]; then cat "$dir/AppWireState.txt"; else echo "AllowNotification-false"; fi
else
    printf '%s\n' "$*" >> "$dir/AppWireToasts.txt"
fi
