/*
 * A Paint.NET effect that covers the selection with shaded 3-D boxes whose faces take their colour
 * from the image underneath. OnSetRenderInfo copies the dialog settings into fields and draws the
 * whole selection at once into a private surface, destSurface. OnRender then only copies finished
 * rectangles from that surface, so Render must run before any OnRender call. Render lays out a
 * jittered grid of box centres and groups them into one-pixel distance bands from a nadir point.
 * It draws the bands from farthest to nearest: for each box an underside, then four side faces in
 * an order set by the box's quadrant, then a top face pushed away from the nadir. Face tones come
 * from edgeshades, which turns the light direction into four greys, and these are blended with the
 * sampled colour by mixcol or overlaymix.
 */
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PaintDotNet;


namespace CuboidsEffect
{
    /// <summary>
    /// Points Paint.NET at the PluginSupportInfo type for the plugin's about details, with a
    /// display name that matches StaticName.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Cuboids")]
    public class FacetPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// This name goes to the base constructor as the menu text and is reused at the start of
        /// the dialog title.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Cuboids";
            }
        }

        /// <summary>
        /// This icon goes to the base constructor and is read from the assembly's embedded
        /// resources.
        /// </summary>
        public static System.Drawing.Image StaticIcon
        {
            get
            {
                return Cuboids.Properties.Resources.EffectIcon;
            }
        }

        /// <summary>
        /// These are slider vectors in the -2..2 range, copied from the token by OnSetRenderInfo.
        /// Render maps 0 to the selection centre and ±1 to its edges, so (0,-1) is the top middle.
        /// A value of exactly ±2 on either axis switches to parallel light (lightpos) or parallel
        /// projection (nadpos).
        /// </summary>
        private Pair<double, double> lightpos = Pair.Create(0.0, 0.0); 
        private Pair<double, double> nadpos = Pair.Create(0.0, 0.0); 
        /// <summary>
        /// Shading runs from -100 to 100. The sign picks the mode (negative means overlay, zero or
        /// positive means linear mix) and the magnitude is the blend strength in percent.
        /// OnSetRenderInfo replaces all these initial values before Render reads them.
        /// </summary>
        private double shad = -50; 
        /// <summary>
        /// This is an upper bound on face alpha; each face uses the smaller of this value and the
        /// sampled pixel's alpha.
        /// </summary>
        private int trans = 255; 	
        /// <summary>
        /// This is the requested box count. Render caps it and then replaces it with the grid size,
        /// so in practice it only sets the cell area.
        /// </summary>
        private int cubnum = 1250;                     
        /// <summary>
        /// This is a height percent: the extrusion is multiplied by (1 + cubeH/100), so -100 gives
        /// flat boxes and 100 doubles their height.
        /// </summary>
        private double cubeH = 25;       
        /// <summary>
        /// This is a percent change to the face half-sizes. It is applied after the centres are
        /// placed, so it changes the gaps between boxes without moving them; -25 scales the faces
        /// by 0.75.
        /// </summary>
        private double size;
        /// <summary>
        /// The randomness percents here and below run from 0 to 100. Each one blends a fixed value
        /// with a per-box random one, and 0 means no randomness.
        /// </summary>
        private double sizerand;
        private double posrand;
        /// <summary>
        /// When set, box height comes from the brightness and alpha of the pixel under the box
        /// centre.
        /// </summary>
        private bool hfromt;
        private double cubeHrand;
        /// <summary>
        /// This ranges from -90 to 90. Cells become (1 + wtrat/100) times wider and (1 - wtrat/100)
        /// times taller, so positive values give wide boxes and negative values tall ones.
        /// </summary>
        private double wtrat;
        private double wtrand;
        /// <summary>
        /// This is the Reseed counter (0..255). It is mixed into the random seed, so each button
        /// press gives a new layout.
        /// </summary>
        private byte randomSeed;

        /// <summary>
        /// Render draws into this full-size surface during OnSetRenderInfo; OnRender copies from it
        /// and OnDispose frees it. It is created once, at the size of the first destination seen.
        /// </summary>
        private Surface destSurface;
        /// <summary>
        /// overlaymix reuses this overlay blend in the negative-shading mode.
        /// </summary>
        private UserBlendOp overlayOp = new UserBlendOps.OverlayBlendOp();

	    /// <summary>
	    /// Each thread gets its own generator here. Render assigns a freshly seeded instance before
	    /// drawing any random values, so a layout depends only on the seed inputs and not on
	    /// earlier runs.
	    /// </summary>
	    [ThreadStatic]
        private static Random RandomNumber;
        /// <summary>
        /// This holds the clock ticks at construction, truncated to int. Separate effect instances
        /// therefore get different layouts, while one instance repeats its layout exactly for the
        /// same settings and selection.
        /// </summary>
        private int instanceSeed;

        //The parameter names
        public enum PropertyNames
        {
            /// <summary>
            /// Each member keys one property in OnCreatePropertyCollection, one set of UI tweaks in
            /// OnCreateConfigUI and one token read in OnSetRenderInfo. Adding a parameter means
            /// touching all three places.
            /// </summary>
            Lightsrc,
            Nadir,
            Shading,
            Trans,
            CubNum,
            Cubsize,
            SizeRand,
            PosRand,
            CHfromTone,
            CubHite,
            CubHiteRand,
            WTrat,
            WTrand,
            ReSeed
        }

        /// <summary>
        /// The third argument is the submenu the effect is listed under. Configurable makes
        /// Paint.NET show the dialog built below before rendering.
        /// </summary>
        public FacetPlugin()
            : base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable)
        {
            instanceSeed = (int)DateTime.Now.Ticks;

       
        }

        #region UI Initialization

        /// <summary>
        /// Declares each parameter with its default, minimum and maximum. OnSetRenderInfo reads
        /// them back by the same enum keys, so each property type here must match the
        /// GetProperty&lt;T&gt; call there.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
         
           List<Property> props = new List<Property>();

          // The light defaults to (0,-1), the top middle of the selection. The -2..2 range lets
          // the point sit up to half a selection beyond any edge, and ±2 itself means parallel
          // light.
          props.Add(new DoubleVectorProperty(PropertyNames.Lightsrc, Pair.Create(0.0, -1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
          // The nadir defaults to (0,1), the bottom middle of the selection, so box tops lean
          // upward, away from it.
          props.Add(new DoubleVectorProperty(PropertyNames.Nadir, Pair.Create(0.0, 1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
          // The default of -50 starts in overlay mode at half strength, which gives an overlay
          // alpha of 127.
          props.Add(new DoubleProperty(PropertyNames.Shading, -50.0, -100.0, 100.0));

          props.Add(new Int32Property(PropertyNames.Trans, 255, 0, 255));
        
          // The default is 215 boxes. The field's initial 1250 is overwritten by OnSetRenderInfo
          // before Render reads it.
          props.Add(new Int32Property(PropertyNames.CubNum, 215, 1, 20000));        
     
          // At -100 every face shrinks to a point; at 500 faces are six times the cell half-size.
          props.Add(new DoubleProperty(PropertyNames.Cubsize, -25.0, -100.0, 500.0));      
     
          props.Add(new DoubleProperty(PropertyNames.SizeRand, 0.0, 0.0, 100.0));
          props.Add(new DoubleProperty(PropertyNames.PosRand, 0.0,0.0, 100.0));
          props.Add(new BooleanProperty(PropertyNames.CHfromTone, false));
        
          // The default of 0 keeps the height factor (1 + cubeH/100) at 1.
          props.Add(new DoubleProperty(PropertyNames.CubHite, 0.0, -100.0, 2000.0));
        
          props.Add(new DoubleProperty(PropertyNames.CubHiteRand, 0.0, 0.0, 100.0));
   
          // The range is limited to ±90 so both cell factors, 1 ± wtrat/100, stay at 0.1 or more.
          props.Add(new DoubleProperty(PropertyNames.WTrat, 0.0, -90, 90));
          
          props.Add(new DoubleProperty(PropertyNames.WTrand, 0.0, 0.0, 100.0));
    
          // The Reseed button increments this value, and Render shifts it left 16 bits into the
          // seed.
          props.Add(new Int32Property(PropertyNames.ReSeed, 0, 0, 255));
  
          return new PropertyCollection(props);
        }


        /// <summary>
        /// Starts from the default controls for the collection, then adjusts captions, slider steps
        /// and underlay images. Every key used here must name a property created in
        /// OnCreatePropertyCollection.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {


            ControlInfo configUI = CreateDefaultConfigUI(props);


//Light source (parallel light at edge)
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.DisplayName, "Light source (parallel light at edge)");
            // X and Y steps are set separately because a double vector control has its own slider
            // for each axis.
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.UpDownIncrementY, 0.01);


            // The source image is placed under the light picker so the point can be chosen against
            // the picture. It is read from EnvironmentParameters when the dialog is built.
            Surface backSurface = this.EnvironmentParameters.SourceSurface; 
            Bitmap dsbMap = backSurface.CreateAliasedBitmap();
            ImageResource propPicLightsrc = ImageResource.FromImage(dsbMap);
            configUI.SetPropertyControlValue(PropertyNames.Lightsrc, ControlInfoPropertyNames.StaticImageUnderlay, propPicLightsrc);

            //Nadir (parallel projection at edge)
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.DisplayName, "Nadir (parallel projection at edge)");
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

          

            // The nadir picker gets the same underlay, built from a second bitmap of the source
            // surface.
            Surface backSurface2 = this.EnvironmentParameters.SourceSurface; 
            Bitmap dsbMap2 = backSurface2.CreateAliasedBitmap();
            ImageResource propPicNadir = ImageResource.FromImage(dsbMap2);
            configUI.SetPropertyControlValue(PropertyNames.Nadir, ControlInfoPropertyNames.StaticImageUnderlay, propPicNadir);

      
//Shading
        configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.DisplayName, "overlay.................Shading..................mix");
        configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderLargeChange, 0.25);
        configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.SliderSmallChange, 0.05);
        configUI.SetPropertyControlValue(PropertyNames.Shading, ControlInfoPropertyNames.UpDownIncrement, 0.01);
       
        
//Face opacity
            configUI.SetPropertyControlValue(PropertyNames.Trans, ControlInfoPropertyNames.DisplayName, "Face opacity");

//Number of cubes
            configUI.SetPropertyControlValue(PropertyNames.CubNum, ControlInfoPropertyNames.DisplayName, "Number of cuboids");


//Cuboid size
            configUI.SetPropertyControlValue(PropertyNames.Cubsize, ControlInfoPropertyNames.DisplayName, "Size (overall cuboid size)");
            configUI.SetPropertyControlValue(PropertyNames.Cubsize, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Cubsize, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Cubsize, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//sizerand
            configUI.SetPropertyControlValue(PropertyNames.SizeRand, ControlInfoPropertyNames.DisplayName, "Size Randomness");
            configUI.SetPropertyControlValue(PropertyNames.SizeRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.SizeRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.SizeRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);
       

//posrand
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.DisplayName, "Position Randomness");
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.PosRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//hfromt
            configUI.SetPropertyControlValue(PropertyNames.CHfromTone, ControlInfoPropertyNames.DisplayName, "");
            // The empty display name leaves only the checkbox, whose caption comes from the
            // Description text.
            configUI.SetPropertyControlValue(PropertyNames.CHfromTone, ControlInfoPropertyNames.Description, "Height from image tone");

//cubeh
            configUI.SetPropertyControlValue(PropertyNames.CubHite, ControlInfoPropertyNames.DisplayName, "Cube height (relative to size)");
            configUI.SetPropertyControlValue(PropertyNames.CubHite, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CubHite, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CubHite, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//cubehrand
            configUI.SetPropertyControlValue(PropertyNames.CubHiteRand, ControlInfoPropertyNames.DisplayName, "Cube height Randomness");
            configUI.SetPropertyControlValue(PropertyNames.CubHiteRand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.CubHiteRand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.CubHiteRand, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//wtrat
            configUI.SetPropertyControlValue(PropertyNames.WTrat, ControlInfoPropertyNames.DisplayName, "Tall..................Proportion................Wide");
            configUI.SetPropertyControlValue(PropertyNames.WTrat, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.WTrat, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.WTrat, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//wtrand
            configUI.SetPropertyControlValue(PropertyNames.WTrand, ControlInfoPropertyNames.DisplayName, "Proportion randomness");
            configUI.SetPropertyControlValue(PropertyNames.WTrand, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.WTrand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.WTrand, ControlInfoPropertyNames.UpDownIncrement, 0.01);

//Seed
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, "");
            // IncrementButton shows a button that raises the integer by one per click. That
            // changes the token, which triggers a new render with a different seed.
            configUI.SetPropertyControlType(PropertyNames.ReSeed,PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");
   
            return configUI;
        }



        #endregion



        #region Rendering


        /// <summary>
        /// Runs with the current token before OnRender. It copies every parameter into fields and
        /// then renders the whole selection here, rather than tile by tile. All fields must be set
        /// before Render, because Render reads each of them.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            lightpos = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Lightsrc).Value;
            nadpos = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Nadir).Value;
            shad = newToken.GetProperty<DoubleProperty>(PropertyNames.Shading).Value;
            trans= newToken.GetProperty<Int32Property>(PropertyNames.Trans).Value;
            cubnum = newToken.GetProperty<Int32Property>(PropertyNames.CubNum).Value;
            size = newToken.GetProperty<DoubleProperty>(PropertyNames.Cubsize).Value;
            sizerand = newToken.GetProperty<DoubleProperty>(PropertyNames.SizeRand).Value;
            posrand = newToken.GetProperty<DoubleProperty>(PropertyNames.PosRand).Value;
            hfromt = newToken.GetProperty<BooleanProperty>(PropertyNames.CHfromTone).Value;
            cubeH = newToken.GetProperty<DoubleProperty>(PropertyNames.CubHite).Value;
            cubeHrand = newToken.GetProperty<DoubleProperty>(PropertyNames.CubHiteRand).Value;
            wtrat = newToken.GetProperty<DoubleProperty>(PropertyNames.WTrat).Value;
            wtrand = newToken.GetProperty<DoubleProperty>(PropertyNames.WTrand).Value;
            // The cast loses nothing because the property range is 0..255.
            randomSeed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.ReSeed).Value;

            // The surface is allocated only on the first call and kept across token changes; it
            // takes the destination's size at that moment.
            if (destSurface == null)
            {
                destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
            }

            // Render receives the selection bounds and uses them for clearing, clipping and the
            // seed.
            Rectangle selection = EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
            Render(destSurface, srcArgs.Surface, selection);

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Sets the dialog title and turns on SaveConfigWithHistoryFunction for this effect.
            props[ControlInfoPropertyNames.WindowTitle].Value = StaticName + "                                   Sample Studio  March 2015" ;
            props[ControlInfoPropertyNames.SaveConfigWithHistoryFunction].Value = true;

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// On explicit disposal this releases destSurface and nulls it, so a later OnSetRenderInfo
        /// would allocate a new one.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (destSurface != null)
                {
                    destSurface.Dispose();
                    destSurface = null;
                }

              
            }
            base.OnDispose(disposing);
        }

        /// <summary>
        /// Per-tile work is only a copy of finished pixels from destSurface. All drawing already
        /// happened in OnSetRenderInfo, so tiles can be processed in any order.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // There is nothing to copy for an empty batch.
            if (length == 0)
                return;

            DstArgs.Surface.CopySurface(destSurface, rois, startIndex, length); 
        }

        /// <summary>
        /// Overlay mode: imgcol is the shade grey, made translucent with alpha icolrat·255, then
        /// overlaid onto ltcol (the image colour) by overlayOp. The result keeps ltcol's alpha.
        /// Render passes |shad|/100 as icolrat, so shading -50 gives alpha 127 and -100 a
        /// full-strength overlay.
        /// </summary>
        private ColorBgra overlaymix(ColorBgra imgcol, ColorBgra ltcol, double icolrat, double colrat)
        {
            
           byte ccomponent = (byte)(icolrat * 255); //play with the transparency of the the colour being passed.
           ColorBgra trcomponent = ColorBgra.FromBgra(imgcol.B, imgcol.G, imgcol.R, ccomponent);
           ColorBgra ltcol2 = overlayOp.Apply(ltcol, trcomponent);
           ltcol2.A = ltcol.A;
            return ltcol2;
        }

        /// <summary>
        /// Mixes each channel linearly, weighting imgcol by colrat and ltcol by icolrat, clamps to
        /// 0..255 and takes alpha from imgcol. Render passes its own ratios crosswise, so shading
        /// 100 gives the shade grey alone and 0 the image colour alone. At 50, an image value of
        /// 200 and a shade of 100 give 150.
        /// </summary>
        private ColorBgra mixcol(ColorBgra imgcol, ColorBgra ltcol, double icolrat, double colrat)
        {
       
            int b = (int)(imgcol.B * colrat + ltcol.B * icolrat);
            int g = (int)(imgcol.G * colrat + ltcol.G * icolrat);
            int r = (int)(imgcol.R * colrat + ltcol.R * icolrat);
            byte a = imgcol.A;
 
            return (ColorBgra.FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), a));
  
        }

        /// <summary>
        /// Turns a light angle into four greys, one per channel, a quarter turn apart: B = 127 +
        /// 127·cos θ, then G uses θ + π/2, R θ + π and A θ + 3π/2. Each channel later shades one
        /// side face, so opposite faces get complementary tones. For θ = 0 (light straight above) B
        /// = 254, G = 127, R = 0, A = 127.
        /// </summary>
        private ColorBgra edgeshades(double langle)
        {
            double pie = Math.PI;
            double halfpi = pie / 2;
            byte c = 127;
            byte b = (byte)(c + c * Math.Cos(langle));
            byte g = (byte)(c + c * Math.Cos(langle + halfpi));
            byte r = (byte)(c + c * Math.Cos(langle + pie));
            byte a = (byte)(c + c * Math.Cos(langle + pie + halfpi));

            return (ColorBgra.FromBgraClamped(b, g, r, a));
           
        }


        /// <summary>
        /// Draws every box for the selection into dest in three passes: generate random values,
        /// compute centres and their distances from the nadir, then draw in distance bands from far
        /// to near. Drawing is cleared and clipped to rect.
        /// </summary>
        private void Render(Surface dest, Surface src, Rectangle rect)
        {
            // The seed mixes the instance clock value, the reseed counter and the selection's
            // corner, so the same settings and selection reproduce the same layout.
            RandomNumber = new System.Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);

            // These are the selection bounds again. Geometry uses ROI, while clearing and clipping
            // use rect.
            Rectangle ROI = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int top = ROI.Top;
            int bottom = ROI.Bottom;
            int left = ROI.Left;
            int right = ROI.Right;
            int ROIH = bottom - top;
            int ROIW = right - left;
            double halfW = ROIW / 2;
            double halfH = ROIH / 2;
            bool nad = false;

            // Parallel projection applies only when a nadir coordinate equals exactly ±2, that is,
            // when the slider is pushed to an end; any other value is treated as a point.
            if ((nadpos.First == 2) || (nadpos.First == -2) || (nadpos.Second == 2) || (nadpos.Second == -2))
            {
                nad = true;
            }

            // Maps the slider onto the selection. For left 0 and width 800 (halfW 400), First =
            // 0.5 gives x = 0 + 200 + 400 = 600.
            float ncx = (float)(left + nadpos.First * halfW + halfW);
            float ncy = (float)(top + nadpos.Second * halfH + halfH);
            
            PointF nd = new PointF(ncx, ncy);

//lightsource
            bool lt = false;

            // The light uses the same rule: exactly ±2 on either axis means parallel light from
            // that side.
            if ((lightpos.First == 2) || (lightpos.First == -2) || (lightpos.Second == 2) || (lightpos.Second == -2))
            {
                lt = true;
            }

            float lcx = (float)(left + lightpos.First * halfW + halfW);
            float lcy = (float)(top + lightpos.Second * halfH + halfH);
            PointF lg = new PointF(lcx, lcy);              
            // This is the light angle for the parallel case, taken from the slider vector itself.
            // Adding π/2 makes edgeshades' zero angle mean light from above; (0,-1) gives
            // atan2(-1,0) + π/2 = 0. It is used only when lt is true; otherwise it is recomputed
            // for each box.
            double ldata = Math.Atan2(lightpos.Second,lightpos.First); 
            ldata = ldata + Math.PI / 2;
           

            //shading
            double colrat = Math.Abs(shad / 100);
            // colrat is the shading magnitude (0..1) for either blend mode; the sign of shad only
            // picks the mode.
            double icolrat = 1 - colrat;

            // Each pair below is a weight r and its complement, used as fixed·(1 - r) + random·r.
            // So 0% gives the fixed value and 100% a fully random one.
            double postrat = posrand / 100;
            double icube = 1 - postrat;

            double sizerat = sizerand / 100d;
            double isize = 1.0 - sizerat; 
            double cubeHeiterat = cubeHrand / 100d;
            double icubeHeiterat = 1.0-cubeHeiterat; 

            //wtrat
            double wtratrat = wtrand / 100;
            double iwtratrat = 1 - wtratrat;

            // This is the selection area in pixels; each box's cell gets ROIS / cubcount of it.
            double ROIS = ROIH * ROIW;            
            // The cap keeps each cell at 4 px² or more. For an 800×600 selection with 215
            // requested, the cap is 120000, so 215 stays. The cell area is then 480000/215 ≈
            // 2232.6 and the cell side ≈ 47.25.
            int cubcount = Math.Min(cubnum, (int)(ROIS / 4.0));            
            double cubsgl = ROIS / cubcount;
            double cubsglsq = Math.Sqrt(cubsgl);    
            
            // The proportion stretches the square cell: wtrat 50 turns the 47.25 side into cells
            // 70.9 wide and 23.6 high.
            double wrg = 1 + wtrat / 100;
            double wtrratp = 1 - wtrat / 100;
            double cubswide = cubsglsq * wrg;
            double cubshigh = cubsglsq * wtrratp;

            // Two extra columns and rows make the grid run past the selection edges. With wtrat 0
            // the example gives (int)(800/47.25 + 2) = 18 columns and (int)(600/47.25 + 2) = 14
            // rows.
            int cubwidecount = (int)(ROIW / cubswide + 2);
            int cubhighcount = (int)(ROIH / cubshigh + 2);

            // The grid size replaces the requested count (18 × 14 = 252 in the example). Every
            // array below is sized by it, with one slot per grid cell.
            cubcount = cubwidecount * cubhighcount;

            // These are half cell sizes: the grid spacing is twice these, and they are also the
            // face half-sizes before the size setting is applied.
            double cubweH = cubswide / 2;
            double cubheH = cubshigh / 2;

            ColorBgra transparentColA = ColorBgra.Transparent;
            // Clears only the selection area of dest before drawing, so earlier results do not
            // show through the transparent gaps.
            dest.Clear(rect, transparentColA);

             ColorBgra ImgCol = transparentColA;
             ColorBgra imgcol= transparentColA;
             ColorBgra lgtcol = transparentColA;
             ColorBgra l2col= transparentColA;
             ColorBgra l3col =transparentColA;
             ColorBgra l4col= transparentColA;
             ColorBgra l5col=transparentColA;
             ColorBgra t2l1col=transparentColA;
             ColorBgra t2l2col=transparentColA;
             ColorBgra imgcolo=transparentColA;

             ColorBgra l3fill=transparentColA;
             ColorBgra l4fill=transparentColA;
             ColorBgra l5fill=transparentColA;
             ColorBgra t2l1fill=transparentColA;
             ColorBgra t2l2fill=transparentColA;
             ColorBgra imgcolofill=transparentColA;

            //Create location controls
            int[,] rpoints = new int[cubcount, 5]; 
   
            

            // All random values are drawn up front, in a fixed order for each box: a row offset in
            // 0..ROIH-1, a column offset in 0..ROIW-1, and three values in 0..999 for size, height
            // and proportion. Changing the number or order of Next calls changes every layout for
            // a given seed.
            int a;
        for (a = 0; a < cubcount; a++)
        {
          rpoints[a, 0] = RandomNumber.Next(ROIH);
          rpoints[a, 1] = RandomNumber.Next(ROIW);
         
          rpoints[a, 2] = RandomNumber.Next(1000); 
          rpoints[a, 3] = RandomNumber.Next(1000);
          rpoints[a, 4] = RandomNumber.Next(1000);
 

        }

            // For each cell this stores the distance from the nadir, the centre x and the centre
            // y.
            float[,] cubs = new float[cubcount, 3];  
            int cubnu = 0;

            // These are the starting values for the running minimum and maximum of those
            // distances.
            float mindist = 10000; 
            float maxdist = 0;
            int c,d;
            float cuba;
            float cubb;
            float c00;
            float c01;
            float rad;

  

            for (c = 0; c < cubhighcount; c++)
            {
                for (d = 0; d < cubwidecount; d++)
                {
                  
 //running for loops and putting the values for the cuboids in the array
                cuba = rpoints[cubnu,0];
                cubb = rpoints[cubnu,1];
                // Each centre blends a grid position and a random offset by postrat. At 0%, row c
                // sits at top + cubheH·(2c + 1). At 100% the grid term drops out and the centre is
                // top + cubheH plus a random 0..ROIH-1. Rows use the row random value and columns
                // the column random value.
                c00 = (float)(top + cubheH + (c * cubheH * 2 * icube + cuba * postrat));
                c01 = (float)(left + cubweH + (d * cubweH * 2 * icube + cubb * postrat));

 
                 // The distance from the nadir decides the drawing band and later scales the
                 // corner offsets.
                 rad = (float)Math.Sqrt((c00 - ncy) * (c00 - ncy) + (c01 - ncx) * (c01 - ncx));

                 if (rad < mindist)
                 { mindist = rad; }
                 if (rad > maxdist)
                 { maxdist = rad; }
                 if (cubnu<cubcount)
                 { cubs[cubnu, 0] = rad;
                      cubs[cubnu, 1] = c01;
                      cubs[cubnu, 2] = c00; }
                            
                cubnu++;
                }
            } 	

                // The size setting scales the face half-sizes only after the centres are fixed, so
                // spacing stays the same. For example, -25 turns 23.63 into about 17.72, leaving
                // gaps between boxes.
                cubweH = cubweH * (1 + size / 100);
                cubheH = cubheH * (1 + size / 100); 
          

            // ctr is overwritten for each box. cb is the selection centre, used for the parallel
            // projection direction. poly and polyc hold the base and top corners and are reused
            // for each box.
            PointF ctr = new PointF(0,0);  
            PointF cb = new PointF((float)(left+halfW),(float)(top+halfH));  
            PointF[] poly = new PointF[4];
            PointF[] polyc = new PointF[4];

         

            // These are the integer ends of the distance range. Since t ≤ mindist and every
            // distance is below h + 1, each box falls in exactly one band [i, i+1).
            int t = (int)mindist;
            int h = (int)maxdist;

     // Bands run from far to near, so boxes closer to the nadir are painted later and cover
     // farther ones. Each band scans every box, so the cost is the distance span times the count;
     // for example, 500 bands × 252 boxes = 126000 checks.
     for (int i = h; i > t - 1; i--)
     {

     
        // This is checked once per band. An early return leaves destSurface partly drawn, and
        // OnRender still copies from it.
        if (IsCancelRequested)
        {
            return;
        }
      
        for (int e = 0; e < cubcount; e++)
        {
            
            // The random values 0..999 become factors 0..1.998 averaging about 1, so randomness
            // varies each quantity around its fixed size.
            float cubrand = rpoints[e, 2] / 500f;
            float cubrand2 = rpoints[e, 3] / 500f;
            float cubrand3 = rpoints[e, 4] / 500f;
            float no = cubs[e, 0];

            if (no >= i && no < i + 1)
            {

                ctr = new PointF(cubs[e, 1], cubs[e, 2]);
                //generating cuboids 
                float cubelwide = (float)((cubweH * isize) + (cubrand * cubweH * sizerat));
                // The half-sizes mix fixed and random parts by sizerat. One random factor drives
                // both, so the box scales without changing shape. For cubweH 17.72, 50% randomness
                // and factor 1.5: 8.86 + 13.29 = 22.15.
                float cubelhigh = (float)((cubheH * isize) + (cubrand * cubheH * sizerat));
                
                //widths
                float cubeh1 =(float)((cubelwide * iwtratrat) + (cubelwide * cubrand3 *wtratrat)); 
                // Proportion randomness: cubrand3 widens cubeh1 while 2 - cubrand3 shrinks cubeh2
                // by the same share, so a box becomes wider and shorter, or narrower and taller,
                // together.
                float cubeh2 =(float)((cubelhigh * iwtratrat) + (cubelhigh * (2.0f - cubrand3)*wtratrat));

//poly - 4 corner locations	
                poly[0] = new PointF((ctr.X + cubeh1), (ctr.Y - cubeh2));
                // The corner order is 0 top right (+x, -y), 1 top left, 2 bottom left, 3 bottom
                // right. The face arrays below depend on this order.
                poly[1] = new PointF((ctr.X - cubeh1), (ctr.Y - cubeh2));
                poly[2] = new PointF((ctr.X - cubeh1), (ctr.Y + cubeh2));
                poly[3] = new PointF((ctr.X + cubeh1), (ctr.Y + cubeh2));

                // The default height is the mean of the two half-sizes; for example, 22.15 and 20
                // give about 21.08.
                double unitz = ((cubeh1 + cubeh2) / 2);

                // With height from tone, the height becomes the sum of the half-sizes times
                // brightness·alpha (0..1). Opaque white doubles the default and black gives a flat
                // box. Centres outside the selection keep the default.
                if (hfromt == true)
                {
                    if ((ctr.X >= left) && (ctr.X < right))
                    {
                        if ((ctr.Y >= top) && (ctr.Y < bottom))
                        {
                            ImgCol = src.GetBilinearSampleClamped(ctr.X, ctr.Y);
                            double ncol = (ImgCol.B + ImgCol.G + ImgCol.R) / 765d * (ImgCol.A / 255d);
                            unitz = (cubeh1 + cubeh2) * ncol;
                        }
                    }
                }

                //manipulate h 

                unitz = unitz * (1 + cubeH / 100); 

                // unitz is first scaled by the height percent (1 + cubeH/100): -100 flattens the
                // box and 100 doubles it. cubrand2 then varies the result by cubeHeiterat, the
                // same way size randomness works.
                double lheightA = ((unitz) * icubeHeiterat)+(unitz*cubrand2*cubeHeiterat);
                
                
//polyc - corners projected away from the nadir

                double l1a = Math.Atan2(poly[0].Y - nd.Y,poly[0].X - nd.X);
 
         
                // Each corner is pushed along its own direction from the nadir by distance /
                // maxdist × height. A corner 150 px from the nadir, with maxdist 300 and height
                // 20, moves 10 px outward, so outer boxes lean more.
                double l1r = Math.Sqrt((poly[0].X - nd.X) * (poly[0].X - nd.X) + (poly[0].Y - nd.Y) * (poly[0].Y - nd.Y));
     

                double lr1 = l1r / maxdist * lheightA;


                 double l2a = Math.Atan2(poly[1].Y - nd.Y,poly[1].X - nd.X);
  
                 double l2r =Math.Sqrt((poly[1].X - nd.X) * (poly[1].X - nd.X) + (poly[1].Y - nd.Y) * (poly[1].Y - nd.Y)); 
     

                 double lr2 = l2r / maxdist * lheightA;

            
                 double l3a = Math.Atan2(poly[2].Y - nd.Y,poly[2].X - nd.X);
  
                 double l3r = Math.Sqrt((poly[2].X - nd.X) * (poly[2].X - nd.X) + (poly[2].Y - nd.Y) * (poly[2].Y - nd.Y));
                

                 double lr3 = l3r / maxdist * lheightA;


                 double l4a = Math.Atan2(poly[3].Y - nd.Y,poly[3].X - nd.X);
   
                 double l4r =Math.Sqrt((poly[3].X - nd.X) * (poly[3].X - nd.X) + (poly[3].Y - nd.Y) * (poly[3].Y - nd.Y)); 
     
                 double lr4 = l4r / maxdist * lheightA;


                 // This is the direction from the nadir to the selection centre, used only in the
                 // parallel case.
                 double ca = Math.Atan2(cb.Y - nd.Y,cb.X - nd.X);
   
           

//nadir considerations
            if (nad == true)
            {
                // Parallel projection: every corner moves the full height in this one direction,
                // so all boxes lean the same way.
                l1a = ca;
                l2a = ca;
                l3a = ca;
                l4a = ca;
 
                lr1 = lheightA;
                lr2 = lheightA;
                lr3 = lheightA;
                lr4 = lheightA;
            }

                 // Each top corner is its base corner plus the offset in polar form; polyc keeps
                 // the same corner order as poly.
                 polyc[0] = new PointF((float) (poly[0].X + (Math.Abs(lr1) * Math.Cos(l1a))), (float)(poly[0].Y + (Math.Abs(lr1) * Math.Sin(l1a))));

                 polyc[1] = new PointF((float) (poly[1].X + (Math.Abs(lr2)) * Math.Cos(l2a)), (float)(poly[1].Y +(Math.Abs(lr2)) * Math.Sin(l2a)));
                 
                 polyc[2] = new PointF((float) (poly[2].X + (Math.Abs(lr3)) * Math.Cos(l3a)), (float)(poly[2].Y +(Math.Abs(lr3)) * Math.Sin(l3a)));
                 
                 polyc[3] = new PointF((float) (poly[3].X + (Math.Abs(lr4)) * Math.Cos(l4a)), (float)(poly[3].Y +(Math.Abs(lr4)) * Math.Sin(l4a)));


// cube1
            if ((ctr.X >= left) && (ctr.X < right))
            {
                // Only boxes centred inside the selection are drawn. The extra grid cells outside
                // it still counted toward mindist and maxdist above.
                if ((ctr.Y >= top) && (ctr.Y < bottom))
                {

                    // Point light: the angle from the box centre to the light, plus π/2, so light
                    // straight above gives 0 and lights the upper face most.
                    if (lt == false)
                    {
                    ldata = Math.Atan2(lg.Y - ctr.Y, lg.X - ctr.X); //angle
                    ldata = ldata + Math.PI / 2;
                    }


                    // Samples the image colour at the box centre.
                    ImgCol = src.GetBilinearSampleClamped(ctr.X, ctr.Y);

                    // Face alpha is the opacity setting limited by the pixel's own alpha, so
                    // transparent areas give transparent boxes.
                    byte tcomponent = (byte)Math.Min(ImgCol.A,trans);
                    lgtcol = edgeshades(ldata);
                    // Each edgeshades channel becomes a grey with the face alpha: B for the upper
                    // face, G for the left, R for the lower and A for the right. With the light to
                    // the right of a box, A is 254 and G is 0.
                    ColorBgra colb = ColorBgra.FromBgra(lgtcol.B, lgtcol.B, lgtcol.B, tcomponent);
                    ColorBgra colg = ColorBgra.FromBgra(lgtcol.G, lgtcol.G, lgtcol.G, tcomponent);
                    ColorBgra colr = ColorBgra.FromBgra(lgtcol.R, lgtcol.R, lgtcol.R, tcomponent);
                    ColorBgra cola = ColorBgra.FromBgra(lgtcol.A, lgtcol.A, lgtcol.A, tcomponent);

                    // The sample's average grey is used for the underside, and 1.5 times it
                    // (clamped to 255) for the top face; 180 gives 255.
                    int ImgColorTint = (ImgCol.B + ImgCol.G + ImgCol.R) / 3;
                    imgcol = ColorBgra.FromBgra((byte)ImgColorTint, (byte)ImgColorTint, (byte)ImgColorTint, tcomponent);

                    byte highcoltmp = Int32Util.ClampToByte((int)(ImgColorTint * 1.5));
                    l2col = ColorBgra.FromBgra(highcoltmp, highcoltmp, highcoltmp, tcomponent);


                    // Non-negative shading mixes linearly and negative shading overlays. Either
                    // way each face gets one colour: l3 upper, l4 left, l5 lower, t2l1 right, t2l2
                    // top, imgcolo underside.
                    if (shad >= 0)
                    {
                        l3col = mixcol(ImgCol, colb, colrat, icolrat);
                        l4col = mixcol(ImgCol, colg, colrat, icolrat);
                        l5col = mixcol(ImgCol, colr, colrat, icolrat);
                        t2l1col = mixcol(ImgCol, cola, colrat, icolrat);
                        t2l2col = mixcol(ImgCol, l2col, colrat, icolrat);
                        imgcolo = mixcol(ImgCol, imgcol, colrat, icolrat);
                    }
                    else
                    {
                        l3col = overlaymix(colb, ImgCol, colrat, icolrat);
                        l4col = overlaymix(colg, ImgCol, colrat, icolrat);
                        l5col = overlaymix(colr, ImgCol, colrat, icolrat);
                        t2l1col = overlaymix(cola, ImgCol, colrat, icolrat);
                        t2l2col = overlaymix(l2col, ImgCol, colrat, icolrat);
                        imgcolo = overlaymix(imgcol, ImgCol, colrat, icolrat);
                    }
                    // Fills take the blended RGB with the face alpha. Outline pens use the blended
                    // colour itself, whose alpha is the sampled pixel's.
                    l3fill = ColorBgra.FromBgra(l3col.B, l3col.G, l3col.R, tcomponent);
                    l4fill = ColorBgra.FromBgra(l4col.B, l4col.G, l4col.R, tcomponent);
                    l5fill = ColorBgra.FromBgra(l5col.B, l5col.G, l5col.R, tcomponent);
                    t2l1fill = ColorBgra.FromBgra(t2l1col.B, t2l1col.G, t2l1col.R, tcomponent);
                    t2l2fill = ColorBgra.FromBgra(t2l2col.B, t2l2col.G, t2l2col.R, tcomponent);
                    imgcolofill = ColorBgra.FromBgra(imgcolo.B, imgcolo.G, imgcolo.R, tcomponent);

                    // This is the quadrant of the centre around the nadir: 0 right and above, 1
                    // left and above, 2 left and below, 3 right and below. A centre level with the
                    // nadir counts as below, and one straight above or below it counts as right.
                    byte fq = 0;//quadrant of the cuboid relative to the nadir

                    if (ctr.X >= nd.X)
                    {
                        if (ctr.Y < nd.Y)
                        {
                            fq = 0;
                        }
                        else
                        { fq = 3; }
                    }
                    else
                    {
                        if (ctr.Y < nd.Y)
                        { fq = 1; }
                        else
                        { fq = 2; }
                    }


                    // Render args and their Graphics are made and disposed for each box.
                    // Antialiasing smooths the face edges.
                    using (RenderArgs args = new RenderArgs(dest))
                    using (Graphics g = args.Graphics)
                    {
                        // Faces leaning past the selection bounds are cut off at them.
                        g.SetClip(rect);
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

//underside square
                        using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            // The underside is drawn first so the side faces cover it.
                            path.StartFigure();
                            path.AddLines(poly);
                            path.CloseFigure();
                            using (SolidBrush brush = new SolidBrush((Color)imgcolofill))
                            using (Pen pen = new Pen((Color)imgcolo))
                            {
                                g.FillPath(brush, path);
                                g.DrawPath(pen, path);

                            }
                        }

                        // Painter's order for each quadrant: the two side faces turned away from
                        // the nadir are drawn first and the two turned toward it last, so the
                        // visible sides end up on top. Quadrant 0 draws right, upper, left, then
                        // lower.
                        switch (fq)
                        {
                            case 0:
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyr = { poly[0], poly[3], polyc[3], polyc[0] };
                                    path.StartFigure();
                                    path.AddLines(polyr);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)t2l1fill))
                                    using (Pen pen = new Pen((Color)t2l1col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyt = { poly[0], polyc[0], polyc[1], poly[1] };
                                    path.StartFigure();
                                    path.AddLines(polyt);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l3fill))
                                    using (Pen pen = new Pen((Color)l3col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyl = { poly[1], polyc[1], polyc[2], poly[2] };
                                    path.StartFigure();
                                    path.AddLines(polyl);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l4fill))
                                    using (Pen pen = new Pen((Color)l4col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyb = { poly[3], poly[2], polyc[2], polyc[3] };
                                    path.StartFigure();
                                    path.AddLines(polyb);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l5fill))
                                    using (Pen pen = new Pen((Color)l5col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                break;
                            // Left of and above the nadir: left and upper first, then right and
                            // lower.
                            case 1:
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyl = { poly[1], polyc[1], polyc[2], poly[2] };
                                    path.StartFigure();
                                    path.AddLines(polyl);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l4fill))
                                    using (Pen pen = new Pen((Color)l4col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyt = { poly[0], polyc[0], polyc[1], poly[1] };
                                    path.StartFigure();
                                    path.AddLines(polyt);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l3fill))
                                    using (Pen pen = new Pen((Color)l3col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyr = { poly[0], poly[3], polyc[3], polyc[0] };
                                    path.StartFigure();
                                    path.AddLines(polyr);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)t2l1fill))
                                    using (Pen pen = new Pen((Color)t2l1col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyb = { poly[3], poly[2], polyc[2], polyc[3] };
                                    path.StartFigure();
                                    path.AddLines(polyb);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l5fill))
                                    using (Pen pen = new Pen((Color)l5col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                break;
                            // Left of and below the nadir: left and lower first, then right and
                            // upper.
                            case 2:
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyl = { poly[1], polyc[1], polyc[2], poly[2] };
                                    path.StartFigure();
                                    path.AddLines(polyl);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l4fill))
                                    using (Pen pen = new Pen((Color)l4col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyb = { poly[3], poly[2], polyc[2], polyc[3] };
                                    path.StartFigure();
                                    path.AddLines(polyb);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l5fill))
                                    using (Pen pen = new Pen((Color)l5col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyr = { poly[0], poly[3], polyc[3], polyc[0] };
                                    path.StartFigure();
                                    path.AddLines(polyr);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)t2l1fill))
                                    using (Pen pen = new Pen((Color)t2l1col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyt = { poly[0], polyc[0], polyc[1], poly[1] };
                                    path.StartFigure();
                                    path.AddLines(polyt);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l3fill))
                                    using (Pen pen = new Pen((Color)l3col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                break;
                            // Right of and below the nadir: right and lower first, then left and
                            // upper.
                            case 3:
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyr = { poly[0], poly[3], polyc[3], polyc[0] };
                                    path.StartFigure();
                                    path.AddLines(polyr);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)t2l1fill))
                                    using (Pen pen = new Pen((Color)t2l1col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyb = { poly[3], poly[2], polyc[2], polyc[3] };
                                    path.StartFigure();
                                    path.AddLines(polyb);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l5fill))
                                    using (Pen pen = new Pen((Color)l5col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyl = { poly[1], polyc[1], polyc[2], poly[2] };
                                    path.StartFigure();
                                    path.AddLines(polyl);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l4fill))
                                    using (Pen pen = new Pen((Color)l4col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                                {
                                    PointF[] polyt = { poly[0], polyc[0], polyc[1], poly[1] };
                                    path.StartFigure();
                                    path.AddLines(polyt);
                                    path.CloseFigure();
                                    using (SolidBrush brush = new SolidBrush((Color)l3fill))
                                    using (Pen pen = new Pen((Color)l3col))
                                    {
                                        g.FillPath(brush, path);
                                        g.DrawPath(pen, path);
                                    }
                                }
                                break;
                        }

//top face
                        using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            // The top face is drawn last, over every side, filled with the blend
                            // of the brightened grey.
                            path.StartFigure();
                            path.AddLines(polyc);
                            path.CloseFigure();
                            using (SolidBrush brush = new SolidBrush((Color)t2l2fill))
                            using (Pen pen = new Pen((Color)t2l2col))
                            {
                                g.FillPath(brush, path);
                                g.DrawPath(pen, path);

                            }
                        }

                    }
                }
            }

        }
      } 
   
  }//ROI


 // render
 }

        #endregion
    }
}
