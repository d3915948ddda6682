#!/bin/bash
# Builds the whole suite into out/ (the program folder); "./build.sh test" also runs all tests.
set -e
cd "$(dirname "$0")"
mkdir -p out/tool/wav out/data out/text out/wav
for fol in all agyou kagyou sagyou tagyou nagyou hagyou magyou yagyou ragyou wagyou 0-9 a-z; do
	mkdir -p "out/storage/$fol"
done
gcc -shared -fPIC -O2 -o out/libwinstub.so stubs/winstub.c
cp out/libwinstub.so out/tool/
gcc -O2 -o out/PCTalker stubs/PCTalker.c
cp netnovel_main/wav/*.wav out/wav/
cp netnovel_main/wav/b2.wav netnovel_main/wav/s02.wav out/tool/wav/
[ -f out/netnovel_setings.ini ] || cp netnovel_main/netnovel_setings.ini out/
dotnet build build/netnovel.slnx -nologo -v q
cp out/netnovel_reading1.exe out/netnovel_reading2.exe
cp out/netnovel_reading1.exe.config out/netnovel_reading2.exe.config
if [ "$1" = test ]; then
	dotnet build tests/tests.csproj -nologo -v q
	./start.sh --test
fi
