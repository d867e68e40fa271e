// Stand-in for the avatar types of XNA 3.1's Microsoft.Xna.Framework.GamerServices on the Xbox 360:
// a renderer that is loaded at once and draws nothing, and animations that keep time over a
// skeleton of identity bones.

#region Using Statements

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    #region Description and Renderer

    /// <summary>
    /// A gamer's avatar; every one is valid.
    /// </summary>
    public sealed class AvatarDescription
    {
        internal AvatarDescription()
        {
        }

        public bool IsValid
        {
            get { return true; }
        }
    }

    /// <summary>
    /// A renderer with XNA's skeleton size, a one-level skeleton (bone 0 the root, every other bone
    /// its child) in an identity bind pose, and a Draw that draws nothing.
    /// </summary>
    public sealed class AvatarRenderer
    {
        #region Fields

        /// <summary>
        /// The number of bones of an avatar skeleton, as in XNA.
        /// </summary>
        public const int BoneCount = 71;

        static readonly ReadOnlyCollection<Matrix> bindPose = IdentityBones();

        static readonly ReadOnlyCollection<int> parentBones = RootParentBones();

        #endregion

        #region Initialization

        public AvatarRenderer(AvatarDescription avatarDescription)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        /// <summary>
        /// BoneCount identity matrices.
        /// </summary>
        internal static ReadOnlyCollection<Matrix> IdentityBones()
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                bones[i] = Matrix.Identity;

            return new ReadOnlyCollection<Matrix>(bones);
        }

        static ReadOnlyCollection<int> RootParentBones()
        {
            int[] parents = new int[BoneCount];
            parents[0] = -1;

            return new ReadOnlyCollection<int>(parents);
        }

        #endregion

        #region Properties and Methods

        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return bindPose; }
        }

        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        /// <summary>
        /// True from the start: there is nothing to load.
        /// </summary>
        public bool IsLoaded
        {
            get { return true; }
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        #endregion
    }

    #endregion

    #region Animation

    /// <summary>
    /// The preset animations the game names.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Celebrate,
        Clap,
        MaleAngry,
        Stand5,
        Stand7,
        Wave,
    }

    /// <summary>
    /// A preset animation: its clock runs over Length, and its bones stay in the identity pose.
    /// </summary>
    public sealed class AvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> boneTransforms = AvatarRenderer.IdentityBones();

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Length = TimeSpan.FromSeconds(4);
            CurrentPosition = TimeSpan.Zero;
        }

        public TimeSpan Length { get; private set; }

        public TimeSpan CurrentPosition { get; private set; }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// Moves the clock on; a looping animation wraps round to the start, any other stops at
        /// its end.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;

            if (loop)
                position = TimeSpan.FromTicks(position.Ticks % Length.Ticks);
            else if (position > Length)
                position = Length;

            CurrentPosition = position;
        }
    }

    #endregion

    #region Expression

    /// <summary>
    /// The eye poses the game names.
    /// </summary>
    public enum AvatarEye
    {
        Neutral,
    }

    /// <summary>
    /// A face for Draw; the game sets only the eyes.
    /// </summary>
    public struct AvatarExpression
    {
        public AvatarEye LeftEye { get; set; }

        public AvatarEye RightEye { get; set; }
    }

    #endregion
}
