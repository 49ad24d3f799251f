// Level-editor attributes: mark the classes the editor can place and the properties it edits and
// saves (GameObj.Copy and GameObj.LoadProps find them with typeof(LevEditFloat) etc.).
namespace LevelEditor
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class LevEditClassAttribute : System.Attribute { public string Folder { get; set; } }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LevEditFloat : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LevEditInt : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LevEditString : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LevEditBool : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class LevEditGameObjLink : System.Attribute { }
}
