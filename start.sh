#!/usr/bin/env bash
# Starts CoreService with its stand-ins from stubs/; build first with: dotnet build PathLab.slnx
# Usage: ./start.sh [data.sql ...]   (T-SQL data scripts run by the SQL Server stand-in after the schema)
here=$(dirname "$0")
bin=bin/Debug/net48
trap 'kill $(jobs -p) 2>/dev/null; exit' INT TERM
mono "$here/stubs/SqlServer/$bin/SqlServer.exe" 14330 "$here/CalmeRex.PathLab.DAL/Database/PathLab.sql" "$@" &
mono "$here/stubs/SmsGateway/$bin/SmsGateway.exe" 8091 &
for port in 14330 8091; do
  until (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
done
mono "$here/CoreService/$bin/CoreService.exe" &
wait
