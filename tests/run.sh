#!/usr/bin/env bash
# Builds both programs, starts them under Mono, each case in a fresh HOME (a fresh registry),
# and checks the values that they wrote under HKEY_CURRENT_USER.
set -u
cd "$(dirname "$0")/.."
dotnet build -nologo -v q || exit 1
install() { mono 001_CustomAction/bin/Debug/net48/CustomAction.exe; }
uninstall() { mono 002_Uninstall/bin/Debug/net48/Uninstall.exe 2>/dev/null; }
pass=0; fail=0
check() { if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL $1: got '$2', want '$3'"; fi; }
fresh() { export HOME=$(mktemp -d); R="$HOME/.mono/registry/CurrentUser/software/microsoft/visualstudio/7.1/addins/facultyclient.connect/code extractor options"; }
# get SUBKEY NAME: the value NAME in SUBKEY (. for the root key), as Mono keeps it in values.xml
get() { grep -A1 "name=\"$2\"" "$R/$1/values.xml" 2>/dev/null | sed -n 's/.*>\(.*\)<\/value>/\1/p'; }
# set SUBKEY NAME TEXT: changes or adds a value by hand
set_value() { sed -i "/name=\"$2\"/,+1d; s|<values>|<values>\n<value name=\"$2\"\ntype=\"string\">$3</value>|" "$R/$1/values.xml"; }
all() { echo "$(get id $1)|$(get begintags $1)|$(get endtags $1)"; }
# edit: changes the options by hand, Collapse and PromptForTodo to 0 and the text of ID 1
edit() { sed -i 's|int">1<|int">0<|' "$R/values.xml"; set_value id 1 ".c, .i"; }
HASKELL=".hs|--BEGIN_STUDENT_CODE|--END_STUDENT_CODE"
defaults() {
  check "$1 0" "$(all 0)" ".cpp, .cs, .jsl, .h|//BEGIN_STUDENT_CODE|//END_STUDENT_CODE"
  check "$1 1" "$(all 1)" ".c|/*BEGIN_STUDENT_CODE*/|/*END_STUDENT_CODE*/"
  check "$1 2" "$(all 2)" ".vb|&apos;BEGIN_STUDENT_CODE|&apos;END_STUDENT_CODE"
  check "$1 3" "$(all 3)" "||"
  check "$1 options" "$(get . Collapse) $(get . PromptForTodo)" "1 1"
}

# a. install on an empty registry writes the defaults, then haskell
fresh; install
defaults "empty"
check "empty haskell" "$(all haskell)" "$HASKELL"

# b. install over complete options keeps them and only brings haskell back
fresh; install
edit
uninstall; install
check "complete kept" "$(get . Collapse) $(get id 1)" "0 .c, .i"
check "complete haskell" "$(all haskell)" "$HASKELL"

# c. install over partial options rewrites all from the defaults
fresh; install
edit; set_value id 7 ".x"; rm -r "$R/endtags"
install
defaults "partial"
check "partial extra ID" "$(get id 7)" ""
check "partial haskell" "$(all haskell)" "$HASKELL"

# d. uninstall removes haskell and keeps the list; a second one fails
fresh; install; uninstall
check "uninstall haskell" "$(all haskell)" "||"
defaults "uninstall"
uninstall; check "second uninstall exit" "$?" "1"

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
