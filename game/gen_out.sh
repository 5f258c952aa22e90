#!/bin/sh
# Writes OutOfBuild.props: every first-commit .cs file that game/InBuild.txt does not list.
cd "$(dirname "$0")/.."
sort -u game/InBuild.txt > /tmp/inbuild.sorted
{
  echo '<Project>'
  echo '  <!-- First-commit files not yet in the build; written by gen_out.sh from InBuild.txt. -->'
  echo '  <ItemGroup>'
  git ls-tree -r --name-only 845ccb72ddca1cb546b715a1d54b2be3f4ccfc68 | grep '\.cs$' | sort | comm -23 - /tmp/inbuild.sorted | sed 's|.*|    <Compile Remove="../&" />|'
  echo '  </ItemGroup>'
  echo '</Project>'
} > game/OutOfBuild.props
