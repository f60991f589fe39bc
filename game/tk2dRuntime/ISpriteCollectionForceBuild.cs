/*
 * Interface to ask whether an object uses a given sprite collection and to force it to build.
 */
using UnityEngine;

namespace tk2dRuntime {
    public interface ISpriteCollectionForceBuild {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

        void ForceBuild();
    }
}
