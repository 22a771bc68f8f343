#!/bin/sh
# Stand-in for the batch file that removes EasySwitch: points Addin.PDX45 back at the original driver in Mono's registry.
# The regsvr32 lines that installing appends below stay a record.
csharp -e 'Microsoft.Win32.Registry.SetValue(@"HKEY_CLASSES_ROOT\Addin.PDX45\CLSID", "", "{A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE}");'
exit
