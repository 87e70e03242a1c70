/*
 * Finds app resource ids by file name. The path's directory and extension are dropped and the name
 * is lowercased, so "img/Sun_Icon.PNG" becomes "sun_icon". Resources.GetIdentifier then looks that
 * name up among the package's drawable or raw resources and returns 0 when nothing matches; the
 * methods that return an id pass that 0 on unchanged.
 */
using System;
using System.Net.Http;
using Android.Graphics;
using Path = System.IO.Path;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Content.PM;
using System.IO;
using Android.App;

namespace SolbeNor
{
    public static class ResourceGen
    {
        public static Drawable GetDrawableByName(string path)
        {
            var context = Android.App.Application.Context;

            string name = Path.GetFileNameWithoutExtension(path).ToLower();
            // A path with an empty name, such as "dir/" or ".png", returns null without a lookup.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            int resId = context.Resources.GetIdentifier(name, "drawable", context.PackageName);
            return context.Resources.GetDrawable(resId);                       
        }

        public static int GetDrawableResourceIdByName(string path)
        {
            var context = Android.App.Application.Context;

            string name = Path.GetFileNameWithoutExtension(path).ToLower();            
            int resId = context.Resources.GetIdentifier(name, "drawable", context.PackageName);
            return resId;            
        }

        public static int GetRawResourceByName(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path).ToLower();
            var context = Android.App.Application.Context;
            int resId = context.Resources.GetIdentifier(name, "raw", context.PackageName);
            return resId;
        }

        public static Android.Net.Uri GetRawResourceUriByName(string path)
        {
            var context = Android.App.Application.Context;
            return Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/" + ResourceGen.GetRawResourceByName(path));
        }
    }
}
