/*
 * Wraps one texture file name, kept in a scene's texture list by index.
 */
using System;
using System; using System.IO; using System.Collections.Generic;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Content;

public class TextureFileName { public string fileName; public TextureFileName(string newFileName) { fileName = newFileName; } }
