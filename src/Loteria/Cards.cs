/*
 * Supplies card artwork for a 54-card deck from sprite sheets held in static fields. Small cards
 * come from three sheets covering ids 1–24, 25–48 and 49 upward, and large cards come from seven
 * sheets of eight ids each. Sheets can be built ahead of time in two ways: by reading three .xnb
 * assets into byte arrays with PreloadSpriteSheetData and then turning them into textures with
 * PreloadSpriteSheets, or directly from .plist/.png pairs with LoadSpriteSheets. The frame getters
 * also build any missing sheet the first time it is needed. GetCardFilename maps a number to a
 * single-image path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocosSharp;

namespace Loteria
{
    /// <summary>
    /// Each sheet field is null until built and is never cleared here once set, so every later
    /// lookup reuses the same sheet object.
    /// </summary>
    public static class Cards
    {
        /// <summary>
        /// Small-card sheets: set 1 serves ids below 25, set 2 serves ids 25–48, and set 3 serves
        /// everything from 49 up.
        /// </summary>
        private static CCSpriteSheet cardSet1;
        private static CCSpriteSheet cardSet2;
        private static CCSpriteSheet cardSet3;

        /// <summary>
        /// Raw .xnb contents read by PreloadSpriteSheetData. PreloadSpriteSheets sets each array
        /// back to null after turning it into a texture, so a non-null array means the data has
        /// been read but the sheet is not built yet.
        /// </summary>
        private static byte[] cardSet1Bytes;
        private static byte[] cardSet2Bytes;
        private static byte[] cardSet3Bytes;

        /// <summary>
        /// Large-card sheets holding eight ids each: set 1 holds 1–8, set 2 holds 9–16, and so on,
        /// up to set 7 for 49 and above.
        /// </summary>
        private static CCSpriteSheet bigCardSet1;
        private static CCSpriteSheet bigCardSet2;
        private static CCSpriteSheet bigCardSet3;
        private static CCSpriteSheet bigCardSet4;
        private static CCSpriteSheet bigCardSet5;
        private static CCSpriteSheet bigCardSet6;
        private static CCSpriteSheet bigCardSet7;

        private static Array myClassArray;

        /// <summary>
        /// Only set 1 is checked. The result is true as soon as its sheet exists or its bytes have
        /// been read, whatever state sets 2 and 3 are in.
        /// </summary>
        public static bool SpriteSheetDataLoaded()
        {
            return (cardSet1 != null || cardSet1Bytes != null);
        }

        /// <summary>
        /// Reads each small-card .xnb asset whose sheet is not built yet into its byte array,
        /// without touching the texture or sheet fields. PreloadSpriteSheets must run afterwards to
        /// make the data usable. A set whose sheet already exists is skipped and keeps whatever
        /// bytes it already had.
        /// </summary>
        public static void PreloadSpriteSheetData(CCGameView gameView)
        {
            if (cardSet1 == null)
            {
                // The StreamReader is used only to own and dispose the asset stream. Its
                // BaseStream is copied as raw bytes, so no text decoding takes place.
                using (StreamReader sr = new StreamReader(gameView.ContentManager.GetAssetStream("Images/Hdx/Cards/loteriaCardSet1.xnb")))
                {
                    // Cleared first so that if the copy throws, the field is left null rather than
                    // holding data from an earlier read; the exception then leaves the method.
                    cardSet1Bytes = null;
                    using (System.IO.MemoryStream read = new System.IO.MemoryStream())
                    {
                        sr.BaseStream.CopyTo(read);
                        cardSet1Bytes = read.ToArray();
                    }
                }
            }

            if (cardSet2 == null)
            {
                using (StreamReader sr = new StreamReader(gameView.ContentManager.GetAssetStream("Images/Hdx/Cards/loteriaCardSet2.xnb")))
                {
                    cardSet2Bytes = null;
                    using (System.IO.MemoryStream read = new System.IO.MemoryStream())
                    {
                        sr.BaseStream.CopyTo(read);
                        cardSet2Bytes = read.ToArray();
                    }
                }
            }

            if (cardSet3 == null)
            {
                using (StreamReader sr = new StreamReader(gameView.ContentManager.GetAssetStream("Images/Hdx/Cards/loteriaCardSet3.xnb")))
                {
                    cardSet3Bytes = null;
                    using (System.IO.MemoryStream read = new System.IO.MemoryStream())
                    {
                        sr.BaseStream.CopyTo(read);
                        cardSet3Bytes = read.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the three small-card sheets from bytes read earlier. Reading is started here only
        /// when set 1 has neither a sheet nor bytes, and in that case all unbuilt sets are read
        /// together. A set whose bytes are still null after that is left unbuilt, and GetCardFrame
        /// loads it from its .png when it is first asked for.
        /// </summary>
        public static void PreloadSpriteSheets(CCGameView gameView)
        {
            if (cardSet1 == null && cardSet1Bytes == null)
            {
                PreloadSpriteSheetData(gameView);
            }

            if (cardSet1 == null && cardSet1Bytes != null)
            {
                // All three sets are the same kind of asset, so each is created as Color.
                CCTexture2D texture = new CCTexture2D(cardSet1Bytes, CCSurfaceFormat.Color, false);
                // Dropping this reference once the texture holds the image also stops this block
                // from running again, because the sheet is now non-null.
                cardSet1Bytes = null;
                cardSet1 = new CCSpriteSheet("Cards/loteriaCardSet1.plist", texture);
            }

            if (cardSet2 == null && cardSet2Bytes != null)
            {
                CCTexture2D texture = new CCTexture2D(cardSet2Bytes, CCSurfaceFormat.Color, false);
                cardSet2Bytes = null;
                cardSet2 = new CCSpriteSheet("Cards/loteriaCardSet2.plist", texture);
            }

            if (cardSet3 == null && cardSet3Bytes != null)
            {
                CCTexture2D texture = new CCTexture2D(cardSet3Bytes, CCSurfaceFormat.Color, false);
                cardSet3Bytes = null;
                cardSet3 = new CCSpriteSheet("Cards/loteriaCardSet3.plist", texture);
            }
        }

        /// <summary>
        /// Builds any missing small-card sheet straight from its .plist and .png, in order 1 to 3.
        /// If one throws, the exception is swallowed and the later sets in the try block are not
        /// attempted. Those fields stay null and are loaded on demand by GetCardFrame.
        /// </summary>
        public static void LoadSpriteSheets()
        {
            try
            {
                if (cardSet1 == null)
                {
                    cardSet1 = new CCSpriteSheet("Cards/loteriaCardSet1.plist", "Cards/loteriaCardSet1.png");
                }

                if (cardSet2 == null)
                {
                    cardSet2 = new CCSpriteSheet("Cards/loteriaCardSet2.plist", "Cards/loteriaCardSet2.png");
                }

                if (cardSet3 == null)
                {
                    cardSet3 = new CCSpriteSheet("Cards/loteriaCardSet3.plist", "Cards/loteriaCardSet3.png");
                }
            }
            catch (Exception)
            {
                // do nothing
            }

        }

        /// <summary>
        /// Returns the small-card frame for a deck id and builds the owning sheet on first use. Ids
        /// below 25 go to set 1, 25–48 go to set 2, and all others go to set 3. Within a sheet, the
        /// frame whose texture filename is the id plus .png is preferred; if none matches, the
        /// frame is taken by position instead.
        /// </summary>
        public static CCSpriteFrame GetCardFrame(int id)
        {
            CCSpriteFrame cardFrame;

            if (id < 25)
            {
                if (cardSet1 == null)
                {
                    cardSet1 = new CCSpriteSheet("Cards/loteriaCardSet1.plist", "Cards/loteriaCardSet1.png");
                }
                // Matching by name means the result does not depend on the order in which the
                // .plist lists its frames. For id 7 the name searched for is 7.png.
                cardFrame = cardSet1.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // The positional fallback maps id 1 to index 0 and id 24 to index 23. An id
                    // below 1 has no valid position here, and the list indexer throws.
                    return cardSet1.Frames[id - 1];
                }
            }
            else if(id < 49)
            {
                if (cardSet2 == null)
                {
                    cardSet2 = new CCSpriteSheet("Cards/loteriaCardSet2.plist", "Cards/loteriaCardSet2.png");
                }
                cardFrame = cardSet2.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // Example: if id 30 is not found by name, it resolves to index 30 − 25 = 5 in
                    // set 2.
                    return cardSet2.Frames[id - 25];
                }
            }
            else
            {
                if (cardSet3 == null)
                {
                    cardSet3 = new CCSpriteSheet("Cards/loteriaCardSet3.plist", "Cards/loteriaCardSet3.png");
                }
                cardFrame = cardSet3.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // Set 3 starts at id 49, so id 54 falls back to index 5. An id beyond what the
                    // sheet holds makes the indexer throw.
                    return cardSet3.Frames[id - 49];
                }
            }

        }

       

        /// <summary>
        /// Same lookup as GetCardFrame, but over seven large-card sheets chosen by the upper bounds
        /// 9, 17, 25, 33, 41 and 49, with ids 49 and above all going to set 7. Each sheet is built
        /// from its .plist and .png the first time an id in its range is requested, then kept for
        /// later calls.
        /// </summary>
        public static CCSpriteFrame GetBigCardFrame(int id)
        {
            CCSpriteFrame cardFrame;

            if (id < 9)
            {
                if (bigCardSet1 == null)
                {
                    bigCardSet1 = new CCSpriteSheet("Cards/loteriaBigCardSet1.plist", "Cards/loteriaBigCardSet1.png");
                }
                cardFrame = bigCardSet1.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // If id 5 is not found by name, it resolves to index 4.
                    return bigCardSet1.Frames[id - 1];
                }
            }
            else if (id < 17)
            {
                if (bigCardSet2 == null)
                {
                    bigCardSet2 = new CCSpriteSheet("Cards/loteriaBigCardSet2.plist", "Cards/loteriaBigCardSet2.png");
                }
                cardFrame = bigCardSet2.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    return bigCardSet2.Frames[id - 9];
                }
            }
            else if (id < 25)
            {
                if (bigCardSet3 == null)
                {
                    bigCardSet3 = new CCSpriteSheet("Cards/loteriaBigCardSet3.plist", "Cards/loteriaBigCardSet3.png");
                }
                cardFrame = bigCardSet3.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // Example: id 20 lands in set 3 because 17 ≤ 20 < 25, and its fallback is
                    // index 20 − 17 = 3.
                    return bigCardSet3.Frames[id - 17];
                }
            }
            else if (id < 33)
            {
                if (bigCardSet4 == null)
                {
                    bigCardSet4 = new CCSpriteSheet("Cards/loteriaBigCardSet4.plist", "Cards/loteriaBigCardSet4.png");
                }
                cardFrame = bigCardSet4.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    return bigCardSet4.Frames[id - 25];
                }
            }
            else if (id < 41)
            {
                if (bigCardSet5 == null)
                {
                    bigCardSet5 = new CCSpriteSheet("Cards/loteriaBigCardSet5.plist", "Cards/loteriaBigCardSet5.png");
                }
                cardFrame = bigCardSet5.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    return bigCardSet5.Frames[id - 33];
                }
            }
            else if (id < 49)
            {
                if (bigCardSet6 == null)
                {
                    bigCardSet6 = new CCSpriteSheet("Cards/loteriaBigCardSet6.plist", "Cards/loteriaBigCardSet6.png");
                }
                cardFrame = bigCardSet6.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    return bigCardSet6.Frames[id - 41];
                }
            }
            else 
            {
                if (bigCardSet7 == null)
                {
                    bigCardSet7 = new CCSpriteSheet("Cards/loteriaBigCardSet7.plist", "Cards/loteriaBigCardSet7.png");
                }
                cardFrame = bigCardSet7.Frames.FirstOrDefault(f => f.TextureFilename.Equals(String.Format("{0}.png", id.ToString())));
                if (cardFrame != null)
                {
                    return cardFrame;
                }
                else
                {
                    // Set 7 covers 49 upward, so id 54 falls back to index 5.
                    return bigCardSet7.Frames[id - 49];
                }
            }
        }
        
        
        // Get the filename based on the number
        //
        public static string GetCardFilename(int num)
        {
            // Starts as an empty string. No case matches a number outside 1–54 and there is no
            // default, so such a number returns this empty string.
            string card = "";
            switch(num)
            {
                // Example: 25 yields Cards/elborracho.png.
                case 1:
                    card = "Cards/elgallo.png";
                    break;
                case 2:
                    card = "Cards/eldiablito.png";
                    break;
                case 3:
                    card = "Cards/ladama.png";
                    break;
                case 4:
                    card = "Cards/elcatrin.png";
                    break;
                case 5:
                    card = "Cards/elparaguas.png";
                    break;
                case 6:
                    card = "Cards/lasirena.png";
                    break;
                case 7:
                    card = "Cards/laescalera.png";
                    break;
                case 8:
                    card = "Cards/labotella.png";
                    break;
                case 9:
                    card = "Cards/elbarril.png";
                    break;
                case 10:
                    card = "Cards/elarbol.png";
                    break;

                case 11:
                    card = "Cards/elmelon.png";
                    break;
                case 12:
                    card = "Cards/elvaliente.png";
                    break;
                case 13:
                    card = "Cards/elgorrito.png";
                    break;
                case 14:
                    card = "Cards/lamuerte.png";
                    break;
                case 15:
                    card = "Cards/lapera.png";
                    break;
                case 16:
                    card = "Cards/labandera.png";
                    break;
                case 17:
                    card = "Cards/elbandolon.png";
                    break;
                case 18:
                    card = "Cards/elvioloncello.png";
                    break;
                case 19:
                    card = "Cards/lagarza.png";
                    break;
                case 20:
                    card = "Cards/elpajaro.png";
                    break;

                case 21:
                    card = "Cards/lamano.png";
                    break;
                case 22:
                    card = "Cards/labota.png";
                    break;
                case 23:
                    card = "Cards/laluna.png";
                    break;
                case 24:
                    card = "Cards/elcotorro.png";
                    break;
                case 25:
                    card = "Cards/elborracho.png";
                    break;
                case 26:
                    card = "Cards/elnegrito.png";
                    break;
                case 27:
                    card = "Cards/elcorazon.png";
                    break;
                case 28:
                    card = "Cards/lasandia.png";
                    break;
                case 29:
                    card = "Cards/eltambor.png";
                    break;
                case 30:
                    card = "Cards/elcamaron.png";
                    break;

                case 31:
                    card = "Cards/lasjaras.png";
                    break;
                case 32:
                    card = "Cards/elmusico.png";
                    break;
                case 33:
                    card = "Cards/laarana.png";
                    break;
                case 34:
                    card = "Cards/elsoldado.png";
                    break;
                case 35:
                    card = "Cards/laestrella.png";
                    break;
                case 36:
                    card = "Cards/elcazo.png";
                    break;
                case 37:
                    card = "Cards/elmundo.png";
                    break;
                case 38:
                    card = "Cards/elapache.png";
                    break;
                case 39:
                    card = "Cards/elnopal.png";
                    break;
                case 40:
                    card = "Cards/elalacran.png";
                    break;

                case 41:
                    card = "Cards/larosa.png";
                    break;
                case 42:
                    card = "Cards/lacalavera.png";
                    break;
                case 43:
                    card = "Cards/lacampana.png";
                    break;
                case 44:
                    card = "Cards/elcantarito.png";
                    break;
                case 45:
                    card = "Cards/elvenado.png";
                    break;
                case 46:
                    card = "Cards/elsol.png";
                    break;
                case 47:
                    card = "Cards/lacorona.png";
                    break;
                case 48:
                    card = "Cards/lachalupa.png";
                    break;
                case 49:
                    card = "Cards/elpino.png";
                    break;
                case 50:
                    card = "Cards/elpescado.png";
                    break;

                case 51:
                    card = "Cards/lapalma.png";
                    break;
                case 52:
                    card = "Cards/lamaceta.png";
                    break;
                case 53:
                    card = "Cards/elarpa.png";
                    break;
                case 54:
                    card = "Cards/larana.png";
                    break;
            }
            return card;
        }

        

        
    }
}
