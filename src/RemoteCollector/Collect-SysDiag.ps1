# SysDiag remote collector. Reads diagnostics only (nothing is changed or uploaded) and writes
# SysDiag-remote-<computer>-<time>.zip to the Desktop. A section that fails is written as
# <file>.error.txt so the SysDiag Remote page can tell it from a missing one.
$ErrorActionPreference = 'Stop'
$name = "SysDiag-remote-$env:COMPUTERNAME-$(Get-Date -Format 'yyyyMMdd-HHmmss')"
$work = Join-Path $env:TEMP $name
New-Item -ItemType Directory -Path $work -Force | Out-Null
$since = (Get-Date).AddDays(-7)

function Save([string]$file, [scriptblock]$collect) {
    Write-Host "Collecting $file..."
    try { & $collect | Out-File -FilePath (Join-Path $work $file) -Encoding utf8 -Width 400 }
    catch { "$file could not be collected: $($_.Exception.Message)" | Out-File -FilePath (Join-Path $work "$file.error.txt") -Encoding utf8 }
}

function Events([string]$log, [int[]]$levels, [int]$max) {
    Get-WinEvent -FilterHashtable @{ LogName = $log; Level = $levels; StartTime = $since } -MaxEvents $max -ErrorAction SilentlyContinue
}

@{ kind = 'SysDiag-remote'; version = 1; computer = $env:COMPUTERNAME; collected = (Get-Date).ToString('o') } |
    ConvertTo-Json | Out-File -FilePath (Join-Path $work 'manifest.json') -Encoding utf8

Save 'health-summary.txt' {
    $os = Get-CimInstance Win32_OperatingSystem
    $lowest = Get-CimInstance Win32_LogicalDisk -Filter 'DriveType=3' | Where-Object { $_.Size -gt 0 } |
        Sort-Object { $_.FreeSpace / $_.Size } | Select-Object -First 1
    "Computer: $env:COMPUTERNAME"
    "OS: $($os.Caption) $($os.Version)"
    "Last boot: $($os.LastBootUpTime)"
    if ($lowest) { 'Lowest free disk: {0} {1:0}%' -f $lowest.DeviceID, (100 * $lowest.FreeSpace / $lowest.Size) }
    "Problem devices: $(@(Get-CimInstance Win32_PnPEntity | Where-Object { $_.ConfigManagerErrorCode -ne 0 }).Count)"
    "System errors (7 days): $(@(Events 'System' 1,2 1000).Count)"
    "Unexpected shutdowns (7 days): $(@(Get-WinEvent -FilterHashtable @{ LogName = 'System'; Id = 41; ProviderName = 'Microsoft-Windows-Kernel-Power'; StartTime = $since } -ErrorAction SilentlyContinue).Count)"
}
Save 'system.txt' { systeminfo.exe }
Save 'network.txt' { ipconfig.exe /all; route.exe print }
Save 'services.csv' { Get-CimInstance Win32_Service | Select-Object Name, DisplayName, State, StartMode, StartName, PathName | ConvertTo-Csv -NoTypeInformation }
Save 'devices.txt' { Get-CimInstance Win32_PnPEntity | Where-Object { $_.ConfigManagerErrorCode -ne 0 } | Format-List Name, DeviceID, ConfigManagerErrorCode, Status }
Save 'storage.txt' { Get-PhysicalDisk | Format-List FriendlyName, MediaType, BusType, HealthStatus, OperationalStatus, Size; Get-Volume | Format-Table -AutoSize }
Save 'power.txt' { powercfg.exe /a; powercfg.exe /requests; powercfg.exe /lastwake }
Save 'events-system.txt' { Events 'System' 1,2,3 500 | Format-List TimeCreated, Id, LevelDisplayName, ProviderName, Message }
Save 'events-application.txt' { Events 'Application' 1,2,3 500 | Format-List TimeCreated, Id, LevelDisplayName, ProviderName, Message }
Save 'updates.txt' { Get-HotFix | Sort-Object InstalledOn -Descending | Format-Table HotFixID, Description, InstalledOn -AutoSize }
Save 'crash-dumps.txt' { Get-ChildItem "$env:SystemRoot\Minidump\*.dmp", "$env:SystemRoot\MEMORY.DMP" -ErrorAction SilentlyContinue | Format-Table FullName, Length, LastWriteTime -AutoSize }

$zip = Join-Path ([Environment]::GetFolderPath('Desktop')) "$name.zip"
Compress-Archive -Path (Join-Path $work '*') -DestinationPath $zip -Force
Remove-Item $work -Recurse -Force
Write-Host "Done. Send this file back: $zip"
