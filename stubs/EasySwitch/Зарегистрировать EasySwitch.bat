#!/bin/sh
# Stand-in for the batch file that registers EasySwitch: points Addin.PDX45 at the new driver in Mono's registry.
csharp -e 'Microsoft.Win32.Registry.SetValue(@"HKEY_CLASSES_ROOT\Addin.PDX45\CLSID", "", "{349988BC-2594-46CF-BE83-1F09C25617F0}");'
