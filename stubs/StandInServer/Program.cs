// The stand-in server's entry: dotnet run --project stubs/StandInServer -- --urls http://127.0.0.1:5080
StandInServer.StandIn.Create(args).Run();
