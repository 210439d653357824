#!/bin/sh
# Does the PlayStation Mobile host's part before a run or a test: PSM mounts the app's files at
# /Application and its save area at /Documents, and the game uses those paths. This links
# /Application to the repo's Application/ folder (replacing an earlier link) and creates /Documents.
set -eu

repo_root=$(cd "$(dirname "$0")/.." && pwd)

if [ -e /Application ] && [ ! -L /Application ]; then
    echo "host-folders.sh: /Application exists and is not a link; not replacing it" >&2
    exit 1
fi

if [ ! -d "$repo_root/Application" ]; then
    echo "host-folders.sh: warning: $repo_root/Application does not exist yet" >&2
fi

ln -sfn "$repo_root/Application" /Application
mkdir -p /Documents
