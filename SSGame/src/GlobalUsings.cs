// SSGame sees every class of GameClasses: its declared namespaces, imported once.
global using GameClasses;
global using GameClasses.Low;
global using Game;
global using CloudberryKingdom;
global using DALSATIX.SteamFacade;
global using ProjectMercury.GameClasses;
global using Boxer2dTest;
global using Tharsis.Game;
global using ProjectMayhem;
global using GameplayDefs;
global using GameplayClasses;
global using TaltaNex;
global using LevelEditor;
