using System.IO;
using System.Collections.Generic;
using Java.Lang;

using Telladex.Core;

namespace Telladex.Helpers
{
    public static class AnimationImageList
    {
        /// <summary>
        /// Gets the ordinary ListOfAnimationQFrames.
        /// </summary>
        /// <param name="nrOfImages">Nr of image files to contain in list.</param>
        public static List <string> GetOrdinaryList (string path, int nrOfImages)
        {
            List <string> ListOfAnimationQFrames = new List<string>();

            // Frames are numbered from 0. For example, nrOfImages 3 gives path0, path1 and path2,
            // each with the file extension. Zero or a negative count gives an empty list.
            for (int i = 0; i < nrOfImages; i++)
            {
                ListOfAnimationQFrames.Add(path + i + CommonConsts.Animations.FILE_EXT);
            }

            return ListOfAnimationQFrames;
        }

        /// <summary>
        /// Return a List with specified image paths and adding an option to repeat a specific segment
        /// of the image list (using i for start of repeat).
        /// </summary>
        /// <param name="nrOfImages">Nr of image files to contain in list.</param>
        public static List<string> GetListWithRepeats(string path, int nrOfImages, int startRepeat, int nrOfRepeats)
        {
            List<string> ListOfAnimationQFrames = new List<string>();

            // Frames before startRepeat are added once, and frames startRepeat to nrOfImages - 1
            // are added nrOfRepeats times. For example, 4 images, startRepeat 2 and 2 repeats give
            // 0,1,2,3,2,3. With nrOfRepeats 0, only the lead-in frames are returned.
            for (int j = 0; j < startRepeat; j++)
            {
                ListOfAnimationQFrames.Add(path + j + CommonConsts.Animations.FILE_EXT);
            }

            for (int i = 0; i < nrOfRepeats; i++)
            {
                for (int j = startRepeat; j < nrOfImages; j++)
                {
                    ListOfAnimationQFrames.Add(path + j + CommonConsts.Animations.FILE_EXT);
                }
            }
            
            return ListOfAnimationQFrames;
        }
    }
}
