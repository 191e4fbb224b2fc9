// Stand-in for Raltarex's server: starts it on 127.0.0.1 with the port of ALVAREN_PORT (default 5080) and the data
// folder of ALVAREN_DONNEES (default: the donnees folder copied beside the program), until it is stopped.
using System;
using System.IO;
using Microsoft.Extensions.Hosting;
using Serveur;

string port = Environment.GetEnvironmentVariable("ALVAREN_PORT");
string donnees = Environment.GetEnvironmentVariable("ALVAREN_DONNEES");
if (string.IsNullOrEmpty(port)) port = "5080";
if (string.IsNullOrEmpty(donnees)) donnees = Path.Combine(AppContext.BaseDirectory, "donnees");

var app = ServeurRaltarex.Demarrer(donnees, int.Parse(port));
Console.WriteLine("Serveur Raltarex (stand-in) : http://127.0.0.1:" + port + "/  données : " + Path.GetFullPath(donnees));
Console.WriteLine("Ctrl+C pour arrêter.");
app.WaitForShutdown();
