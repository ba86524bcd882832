/*
 * Shared static settings: the fixed physics step, tyre and body rotation ratios, level size in
 * pixels, default water levels and a reward amount. The fields are static but neither const nor
 * readonly, so code can change them at runtime.
 */
namespace Utils
{
    public class GlobalConstants
    {
        /// <summary>
        /// The private constructor means the class is used only through its static fields.
        /// </summary>
        private GlobalConstants()
        {
        }

        #region CONSTANTS

        /// <summary>
        /// 0.02 seconds per step is 50 physics steps per second.
        /// </summary>
        public static float FixedDeltaTime = 0.02f;

        // Ratio that converts radians to degrees per second
        public static float TyreVelocityRatio = 57.29577951308232f;

        public static float BodyRotationSpeedRatio = 70f;

        public static float BodyTorqueRatio = 2f;

        #endregion CONSTANTS

        public static float LevelWidthInPixels = 454f;

        public static float LevelHeightInPixels = 307f;

        /// <summary>
        /// The default water range, 50 to 230, lies within the 307-pixel level height.
        /// </summary>
        public static float DefaultMinWaterLevel = 50f;

        public static float DefaultMaxWaterLevel = 230f;

        public static int FBLikeRewardAmount = 200;

    }
}
