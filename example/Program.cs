// Does the host's part: gives the scenario's lobby to the engine stand-in, then runs the script's Main().
// dotnet run --project example -- [--seed N] [--human3] [--civ PREFIX]
using System;

int seed = 0;
bool humanThree = false;
string civ = "Gr";
for(int i = 0; i < args.Length; i++) {
	switch(args[i]) {
		case "--seed": seed = int.Parse(args[++i]); break;
		case "--human3": humanThree = true; break;
		case "--civ": civ = args[++i]; break;
		default: Console.Error.WriteLine("usage: example [--seed N] [--human3] [--civ PREFIX]"); return 2;
	}
}

RMScript map = new RMScript();
map.SetSeed(seed);
map.AddPlayer(1, 1, true, "Gr");
if(humanThree) {
	map.AddPlayer(3, 1, true, "Gr");
}
map.AddPlayer(2, 2, false, civ);
map.AddPlayer(4, 2, false, "Ce");
map.AddPlayer(5, 2, false, civ);
map.Main();
return 0;
