#!/usr/bin/env bash
# Starts CoreService with its stand-ins from stubs/; build first with: dotnet build PathLab.slnx
# Usage: ./start.sh [data.sql ...]   (T-SQL data scripts run by the SQL Server stand-in after the schema)
here=$(dirname "$0")
bin=bin/Debug/net48
trap 'kill $(jobs -p) 2>/dev/null; exit' INT TERM
mono "$here/002_CoreService/$bin/CoreService.exe" &
wait
