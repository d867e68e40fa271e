using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// The second player's explosion: the same burst as ExplosionParticleSystem, drawn offset by
    /// CommonVariables.ExplosionTwoPosition, which the two-player screens reset when it starts
    /// and move as the world scrolls. The burst itself comes from ExplosionParticleSystemForIntro.
    /// </summary>
    public class ExplosionTwoParticleSystem : ExplosionParticleSystemForIntro
    {
        public ExplosionTwoParticleSystem(GameStateManagementGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override Vector2 DrawOffset
        {
            get { return CommonVariables.ExplosionTwoPosition; }
        }
    }
}
