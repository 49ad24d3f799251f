// Every file of GameClasses sees every class: the project's declared namespaces, imported once.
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
global using LevEditGameObjLinkAttributeAttribute = LevelEditor.LevEditGameObjLink; // for [LevEditGameObjLinkAttribute]
