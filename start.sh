#!/usr/bin/env bash
# Starts it all: RabbitMQ, the chat-service stand-in in the background, then the example start in
# the foreground (it reads Name, Stop, Delete, UpdateBot lines; Ctrl-D ends it and the stand-in).
# An argument is another settings file for the example.
set -euo pipefail
cd "$(dirname "$0")"
bash .ci/rabbitmq
dotnet build ChatShopeeCoId.slnx
dotnet stubs/ChatService/bin/Debug/net10.0/ChatService.dll --urls http://127.0.0.1:5080 --settings "$PWD/example/settings.json" \
  --Logging:LogLevel:Microsoft.AspNetCore=Warning &
standIn=$!
trap 'kill $standIn' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done
dotnet example/bin/Debug/net10.0/Example.dll "$@"
