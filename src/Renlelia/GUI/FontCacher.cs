using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Renlelia.GUI
{
    /// <summary>Caches fonts created from font descriptors</summary>
    public static class FontCacher
    {  
        /// <summary>
        /// Keyed by descriptor equality, so two descriptors that compare equal share one Font
        /// instance; fonts are never removed or disposed here.
        /// </summary>
        private static readonly Dictionary<FontDescriptor, Font> cache = new Dictionary<FontDescriptor,Font>();
        
        /// <summary>
        /// Returns Font
        /// </summary>
        /// <param name="fontDesc">Class with font info</param>
        /// <returns>Font</returns>
        public static Font GetFont(FontDescriptor fontDesc)
        {
            if (fontDesc == null)
                throw new ArgumentNullException("fontDesc");
            
            Font f = null;
	        // Creates the font only on a cache miss and stores it before returning, so later calls
	        // with an equal descriptor get the same object.
	        if(!cache.TryGetValue(fontDesc, out f))
	        	cache[fontDesc] = f = new Font(fontDesc.FamilyName, fontDesc.Size, fontDesc.Style, fontDesc.Unit, fontDesc.CharSet, fontDesc.VerticalFont);
	        return f;
	    }
        
        /// <summary>
        /// Array of fonts, that cached by library 
        /// </summary>
        public static Font[] CachedFonts
        {
        	// Returns a snapshot array; adding fonts later does not change an array already
        	// returned.
        	get {return cache.Values.ToArray();}
        }
    }
}
