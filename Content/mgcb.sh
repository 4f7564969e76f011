#!/bin/sh
# Runs the content builder (the local tool dotnet-mgcb) with Debian's ffmpeg and ffprobe first on
# PATH under the names it looks for, mgcb-ffmpeg and mgcb-ffprobe.
links="$(cd "$(dirname "$0")" && pwd)/obj/ffmpeg"
mkdir -p "$links"
ln -sf "$(command -v ffmpeg)" "$links/mgcb-ffmpeg"
ln -sf "$(command -v ffprobe)" "$links/mgcb-ffprobe"
PATH="$links:$PATH" exec dotnet mgcb "$@"
