#!/usr/bin/env bash
# Builds the program and its tests, then runs each test in a Mono process of its own (the program
# is static state, as one run of it is) on a virtual screen. Arguments name tests to run alone.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/ZalleDor.Tests.csproj -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# No sound card here: beeps go to ALSA's null device, so no sound thread outlives a run.
quiet=$(mktemp -d)
echo 'pcm.!default { type null }' > "$quiet/.asoundrc"
tests=("$@")
if [ ${#tests[@]} -eq 0 ]; then
    for f in tests/*Tests.cs; do
        for m in $(grep -A1 '\[Fact\]' "$f" | grep -oP 'public void \K\w+'); do
            tests+=("ZalleDor.Tests.$(basename "$f" .cs).$m")
        done
    done
fi
passed=0 failed=0
for t in "${tests[@]}"; do
    out=$(HOME=$quiet MONO_IOMAP=all timeout 300 xvfb-run -a -s "-screen 0 1920x1080x24" \
        mono "$packages/xunit.runner.console/2.9.3/tools/net462/xunit.console.exe" \
        tests/bin/Debug/net48/ZalleDor.Tests.dll -noshadow -method "$t" 2>&1 | grep -v '^ALSA')
    if grep -q 'Total: 1, Errors: 0, Failed: 0' <<< "$out"; then
        passed=$((passed + 1)); echo "PASS $t"
    else
        failed=$((failed + 1)); echo "$out"; echo "FAIL $t"
    fi
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
