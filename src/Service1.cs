/*
 * Rebuilds ink drawings sent as XML into WPF strokes and saves them as a GIF file. SaveImage
 * parses the document and hands each StrokeCollection element to InkObjectfromXAML, which uses
 * GetStrokePoints to scale coordinates. The result is rendered and encoded on a separate STA
 * thread. The static fields hold the latest strokes and GIF bytes and are shared by all calls and
 * threads.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

using System.Windows.Media.Imaging;
using System.Threading;


namespace SilverlightWS
{
    public class Service1 : IService1
    {
        /// <summary>
        /// Set by SaveImage to the most recently parsed collection; because it is static, each
        /// request overwrites it.
        /// </summary>
        public static StrokeCollection strokes;
        /// <summary>
        /// Holds the bytes of the last GIF encoded by ConverttoGIF, written from the background
        /// thread.
        /// </summary>
        public static byte[] strokeBytes;
        public string Ping()
        {
            // Appends the server's local time so each reply differs.
            return "hello " + DateTime.Now.ToString();

        }

        public void SaveImage(string InputXML)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, loading does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(InputXML);
            // Relative to the document node, this matches the root element only when it is named
            // StrokeCollection, so the loop below runs at most once.
            XmlNodeList collectionnodeList = xmlDoc.SelectNodes("./StrokeCollection");
            StrokeCollection drawing = new StrokeCollection();



            foreach (XmlNode StrokeColl in collectionnodeList)//for each StrokeCollection...construct one
            {
                strokes = drawing = InkObjectfromXAML(StrokeColl);
            }
            // Starts rendering without waiting, so SaveImage returns before the GIF is written.
            ThreadforConverttoGIF(drawing);
        }
        /// <summary>
        /// Builds one Stroke per Stroke child, using its points and the Color and Width attributes
        /// of the first child of Stroke.DrawingAttributes.
        /// </summary>
        private static StrokeCollection InkObjectfromXAML(XmlNode StrokeColl)
        {
            StrokeCollection strokes = new StrokeCollection();

            //for each stroke, populate it
            XmlNodeList strokenodeList = StrokeColl.SelectNodes("Stroke");
            foreach (XmlNode thisStroke in strokenodeList)
            {
                //get stylus points
                XmlNodeList poinListnodes = thisStroke.SelectNodes("./Stroke.StylusPoints/StylusPoint");
                //get drawing attributes
                XmlNode DrwAttrsNode = thisStroke.SelectSingleNode("./Stroke.DrawingAttributes");
                StylusPointCollection points = GetStrokePoints(poinListnodes);

                Stroke stroke = new Stroke(points);


                string strColor = DrwAttrsNode.FirstChild.Attributes["Color"].Value;
                // Parses an HTML-style color string into a System.Drawing color, then copies its
                // ARGB channels into a WPF color.
                System.Drawing.Color clrCurrentColor = System.Drawing.ColorTranslator.FromHtml(strColor);
                System.Windows.Media.Color cmap = new System.Windows.Media.Color();

                cmap.A = clrCurrentColor.A;
                cmap.R = clrCurrentColor.R;
                cmap.G = clrCurrentColor.G;
                cmap.B = clrCurrentColor.B;

                int thissize = 0;
                // If parsing fails, thissize stays 0, so any width other than exactly 3 gives 2.
                int.TryParse(DrwAttrsNode.FirstChild.Attributes["Width"].Value, out thissize);



                //keep it smaller of the 3s
                if (thissize == 3)
                    stroke.DrawingAttributes.Width = 1.5;
                else
                    stroke.DrawingAttributes.Width = 2;

                stroke.DrawingAttributes.Color = cmap;

                strokes.Add(stroke);

             }
            return strokes;
        }
        private static System.Windows.Input.StylusPointCollection GetStrokePoints(XmlNodeList stylusPointElements)
        {
            System.Windows.Input.StylusPointCollection points =
               new System.Windows.Input.StylusPointCollection();

            //millimetres per pixel at 96 dpi
            double conver = (0.26458333333333334);
   
            //1mm=3.78pixels
            //1inch = 96 pixels/dots
             
                       foreach (XmlNode node in stylusPointElements)
            {
                string strX = node.Attributes["X"].Value;
                string strY = node.Attributes["Y"].Value;
                
                // Scales by 25.4/96 and truncates toward zero: X=100 becomes 26.458, stored as 26.
                Int32 intX=(Int32)( Convert.ToDouble(strX)*  conver);
                Int32 intY=(Int32)(Convert.ToDouble(strY)* conver);

                points.Add(new System.Windows.Input.StylusPoint(intX, intY));
             }

            return points;
        }

        private static void ThreadforConverttoGIF(StrokeCollection drawing)
        {

            // Uses its own thread because WPF InkCanvas and rendering require an STA thread; the
            // thread is never joined.
            Thread t = new Thread(() => ConverttoGIF(drawing));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private static void ConverttoGIF(StrokeCollection drawing)
        {

      
            //working with inkobjects
            InkCanvas myInkCanvas = new InkCanvas();

            myInkCanvas.Strokes = drawing;
            Rect mybounds = myInkCanvas.Strokes.GetBounds();
            // Empty bounds mean there are no strokes to draw, so no file is written.
            if (mybounds.IsEmpty)
                return;
            // Sizes the bitmap from the origin to the strokes' far edges, truncated: bounds ending
            // at 120.7 and 80.2 give a 120 by 80 image at 96 dpi.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)mybounds.Right, (int)mybounds.Bottom, 96, 96, System.Windows.Media.PixelFormats.Default);
            bitmap.Render(myInkCanvas);

            System.Windows.Media.Imaging.BitmapEncoder encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
 
            System.IO.MemoryStream myStream = new System.IO.MemoryStream();
            encoder.Save(myStream);
            myStream.Close();
            
            // ToArray still works on a closed MemoryStream, so the encoded bytes are available
            // here.
            byte[] gifBytes = strokeBytes = myStream.ToArray();
            // A new GUID name gives each save its own file.
            System.IO.File.WriteAllBytes(@"E:\wwwroot\DevPainter\DevPainterWS\" + @"Images\" + Guid.NewGuid().ToString() + ".gif", gifBytes);
        }
    }
}
