/*
 * Removes the value named "haskell" from three sibling registry keys under one current-user
 * options key, and runs once from Main.
 */
using System;
using Microsoft.Win32;

namespace Uninstall {
    class HaskellRegistryCleaner {
        static string s_strRoot = "SOFTWARE\\Microsoft\\VisualStudio\\7.1\\AddIns\\FacultyClient.Connect\\Code Extractor Options";
        static string s_strIDKey = "ID";
        static string s_strBeginTagsKey = "BeginTags";
        static string s_strEndTagsKey = "EndTags";

        public static void deleteHaskell() {
            RegistryKey root        = Registry.CurrentUser.OpenSubKey(s_strRoot);
            // The second argument opens the key for writing; root and rootWrite are only closed,
            // never read or written.
            RegistryKey rootWrite   = Registry.CurrentUser.OpenSubKey(s_strRoot, true);
            RegistryKey idKey       = Registry.CurrentUser.OpenSubKey(s_strRoot + "\\" + s_strIDKey, true);
            RegistryKey beginTagKey = Registry.CurrentUser.OpenSubKey(s_strRoot + "\\" + s_strBeginTagsKey, true);
            RegistryKey endTagKey   = Registry.CurrentUser.OpenSubKey(s_strRoot + "\\" + s_strEndTagsKey, true);

            // DeleteValue with one argument throws if "haskell" is absent, so a second run stops
            // here; a missing subkey leaves its variable null and stops the same way.
            idKey.DeleteValue("haskell");
            beginTagKey.DeleteValue("haskell");
            endTagKey.DeleteValue("haskell");
            idKey.Close();
            beginTagKey.Close();
            endTagKey.Close();
            rootWrite.Close();
            root.Close();

            return;
        }
        [STAThread]
        static void Main(string[] args) {
            deleteHaskell();
        }
    }
}
