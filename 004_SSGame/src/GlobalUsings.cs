global using GameClasses;
global using GameClasses.Low;
