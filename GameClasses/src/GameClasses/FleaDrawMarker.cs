/*
 * A simple volume that, after its own draw, walks the live Flea pool and calls DrawTop on each
 * flea, so the fleas' top layer is drawn at this marker's place in the draw order.
 */
namespace GameClasses
{
    [LevEditClass]
    public class FleaDrawMarker : VolumeSimple
    {

        public override void Draw(Microsoft.Xna.Framework.GraphicsDeviceManager graphics, DebugDraw ddraw, CamInfo camInfo)
        {
            base.Draw(graphics, ddraw, camInfo);


            ManyList ml = Flea.ObjListAccess;
            // The Flea pool must already exist; SpawnerFlea creates it in PostLoad.
            for (GameObjLinkNode n = ml.Live.head; n != null; n = n.next)
            {
                if (n.obj != null)
                {
                    Flea f = (Flea)n.obj;
                    f.DrawTop(graphics, ddraw, camInfo);
                }
            }
        }
    }
}
