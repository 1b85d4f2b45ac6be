// Stand-in for the county's servers (app services, GIS services, world geocoder), which can't be had here.
// Usage: dotnet run -- --urls http://127.0.0.1:5080 [--data DIR]
using CountyServices;

CountyServer.Build(args).Run();
