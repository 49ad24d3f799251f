using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Post-process over the drawn scene: BeginDraw sends the scene into a render target, Draw puts
/// it on the back buffer. Its effects (BloomExtract, GaussianBlur, BloomCombine) cannot be
/// compiled here, so Draw puts the scene back unchanged and Settings changes nothing on screen.
/// BlurShaderObj calls BeginDraw and Draw itself: the component is not one of Game.Components,
/// and its owner calls Initialize once the graphics device exists.
/// </summary>
public class BloomComponent : DrawableGameComponent
{
    private SpriteBatch spriteBatch;
    private RenderTarget2D sceneRenderTarget;

    public BloomSettings Settings { get; set; }

    /// <summary>
    /// Settings start as a copy of the first preset, so changing them leaves the preset as it is.
    /// </summary>
    public BloomComponent(Microsoft.Xna.Framework.Game game) : base(game)
    {
        BloomSettings preset = BloomSettings.PresetSettings[0];
        Settings = new BloomSettings(preset.Name, preset.BloomThreshold, preset.BlurAmount, preset.BloomIntensity,
            preset.BaseIntensity, preset.BloomSaturation, preset.BaseSaturation, preset.allowBloomPass);
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(GraphicsDevice);
        MakeSceneRenderTarget();
    }

    protected override void UnloadContent()
    {
        sceneRenderTarget.Dispose();
        spriteBatch.Dispose();
    }

    private void MakeSceneRenderTarget()
    {
        PresentationParameters pp = GraphicsDevice.PresentationParameters;
        sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
            pp.BackBufferFormat, pp.DepthStencilFormat);
    }

    /// <summary>
    /// Called before the scene is drawn. The target follows the back buffer size, which changes
    /// with the resolution and fullscreen switches.
    /// </summary>
    public void BeginDraw()
    {
        if (Visible)
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            if (sceneRenderTarget.Width != pp.BackBufferWidth || sceneRenderTarget.Height != pp.BackBufferHeight)
            {
                sceneRenderTarget.Dispose();
                MakeSceneRenderTarget();
            }
            GraphicsDevice.SetRenderTarget(sceneRenderTarget);
        }
    }

    public override void Draw(GameTime gameTime)
    {
        GraphicsDevice.SetRenderTarget(null);

        Viewport viewport = GraphicsDevice.Viewport;
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
        spriteBatch.Draw(sceneRenderTarget, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);
        spriteBatch.End();
    }
}
