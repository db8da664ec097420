/*
 * Saves an Image through a save dialog in JPEG, PNG, TIFF or BMP, or straight to a JPEG file, and
 * keeps two settings in static fields: the folder last saved to and the JPEG quality.
 * PromptToSaveImage reads both and updates the folder. SaveState writes them as two persistence
 * records, and RestoreState reads them back at start-up and accepts only values that are valid.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Saves camera images to files, and keeps the last save folder and the JPEG quality between runs.
    /// </summary>
    public static class SaveImage
    {
        /// <summary>
        /// The members' ToString() names are the record keys that SaveState writes and RestoreState
        /// matches, so renaming a member stops older saved values from being read.
        /// </summary>
        private enum PersSubObj { LastSaveImageDirectory, LastEmailImageJpegQuality };    // sub-object

        /// <summary>
        /// Starts as the user's Pictures folder and is used until a save or a restore replaces it.
        /// </summary>
        private static string s_lastSaveImageDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        /// <summary>
        /// Default quality when nothing is restored. PromptToSaveImage uses it for JPEG saves too.
        /// </summary>
        private static uint s_lastEmailImageJpegQuality = 80;

        public static string LastSaveImageDirectory
        {
            get { return s_lastSaveImageDirectory; }
            set { s_lastSaveImageDirectory = value; }
        }

        /// <summary>
        /// JPEG quality, 0 to 100, of saved and e-mailed still frames.
        /// </summary>
        public static uint LastEmailImageJpegQuality
        {
            get { return s_lastEmailImageJpegQuality; }
            set { s_lastEmailImageJpegQuality = value; }
        }

        /// <summary>
        /// Asks where and in which format to save the image, then saves it.
        /// </summary>
        /// <returns>The full path of the saved file, or null when the user cancelled.</returns>
        public static string PromptToSaveImage(IWin32Window owner, string initialFilename, Image image)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.InitialDirectory = s_lastSaveImageDirectory;
                saveDialog.FileName = initialFilename;
                saveDialog.AddExtension = true;
                saveDialog.OverwritePrompt = true;
                // Each pair is a localized description and its pattern, in the order JPEG, PNG,
                // TIFF, BMP; FilterIndex below depends on this order.
                saveDialog.Filter = string.Format(CultureInfo.InvariantCulture, "{0}|*.jpg|{1}|*.png|{2}|*.tif|{3}|*.bmp",
                    Properties.Resources.SaveImage_FileType_JPEG,
                    Properties.Resources.SaveImage_FileType_PNG,
                    Properties.Resources.SaveImage_FileType_TIFF,
                    Properties.Resources.SaveImage_FileType_WindowsBitmap);

                // Cancelling leaves the remembered folder unchanged and saves nothing.
                if (saveDialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return null;
                }

                string fullFilePath = saveDialog.FileName;
                // Set before the image is written, so the folder is remembered even if the save
                // then throws.
                s_lastSaveImageDirectory = Path.GetDirectoryName(fullFilePath);

                // FilterIndex counts from 1, so 2 is PNG, 3 TIFF and 4 BMP.
                switch (saveDialog.FilterIndex)
                {
                    case 2:
                        image.Save(fullFilePath, ImageFormat.Png);
                        break;
                    case 3:
                        image.Save(fullFilePath, ImageFormat.Tiff);
                        break;
                    case 4:
                        image.Save(fullFilePath, ImageFormat.Bmp);
                        break;
                    // Index 1, JPEG, and any other value save as JPEG at the stored quality with
                    // no pixel format conversion.
                    default:
                        SaveImageAsJpeg(fullFilePath, image, PixelFormat.Undefined, s_lastEmailImageJpegQuality);
                        break;
                }
                return fullFilePath;
            }
        }

        /// <summary>
        /// Saves the image as a JPEG file of the given quality (0 to 100), first converted to
        /// pixelFormat unless that is PixelFormat.Undefined.
        /// </summary>
        public static void SaveImageAsJpeg(string fullFilePath, Image image, PixelFormat pixelFormat, uint quality)
        {
            ImageCodecInfo jpegEncoder = FindEncoder(ImageFormat.Jpeg);
            using (EncoderParameters encoderParameters = new EncoderParameters(1))
            {
                // Encoder.Quality takes a long, so the uint is widened. GDI+ reads it on the usual
                // 0 to 100 scale.
                encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);

                // When no conversion is needed, the caller's image is encoded as it is.
                if (pixelFormat == PixelFormat.Undefined || pixelFormat == image.PixelFormat)
                {
                    image.Save(fullFilePath, jpegEncoder, encoderParameters);
                    return;
                }

                // The Bitmap copy accepts any Image. Cloning its full rectangle with a pixel
                // format gives a converted copy. Both are disposed after the save, and the
                // caller's image is not changed.
                using (Bitmap source = new Bitmap(image))
                using (Bitmap converted = source.Clone(new Rectangle(Point.Empty, source.Size), pixelFormat))
                {
                    converted.Save(fullFilePath, jpegEncoder, encoderParameters);
                }
            }
        }

        private static ImageCodecInfo FindEncoder(ImageFormat format)
        {
            // Returns the first installed GDI+ encoder whose format GUID matches, for example the
            // JPEG encoder for ImageFormat.Jpeg.
            foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
            {
                if (encoder.FormatID == format.Guid)
                {
                    return encoder;
                }
            }
            // Reached only when no installed encoder handles the format.
            throw new InvalidOperationException(Properties.Resources.SaveImage_FindEncoder_CouldntFindEncoder);
        }

        #region Persistence

        public static void SaveState(StreamWriter sw)
        {
            // The folder record is written first, then the quality. RestoreState matches on the
            // key, so it does not depend on this order.
            sw.WriteLine(CPers.FormatPersistenceRecord(PersObj.SaveImage, PersSubObj.LastSaveImageDirectory.ToString(), s_lastSaveImageDirectory));
            sw.WriteLine(CPers.FormatPersistenceRecord(PersObj.SaveImage, PersSubObj.LastEmailImageJpegQuality.ToString(), s_lastEmailImageJpegQuality));
        }

        /// <summary>
        /// Reads the two lines SaveState wrote; a value that does not parse keeps its default.
        /// </summary>
        public static void RestoreState(StreamReader sr)
        {
            string s1, s2, s3, s4;
            // Reads exactly two records, the number SaveState writes. An attempt that returns
            // false still counts as one of the two.
            for (int i = 0; i < 2; ++i)
            {
                if (!CPers.GetParamsFromNextLine(sr, out s1, out s2, out s3, out s4))
                {
                    continue;
                }

                uint quality;
                // A saved folder that no longer exists is ignored, so the dialog opens at the
                // previous value instead.
                if (s3 == PersSubObj.LastSaveImageDirectory.ToString() && Directory.Exists(s4))
                {
                    s_lastSaveImageDirectory = s4;
                }
                else if (s3 == PersSubObj.LastEmailImageJpegQuality.ToString() && uint.TryParse(s4, NumberStyles.Integer, CultureInfo.InvariantCulture, out quality))
                {
                    s_lastEmailImageJpegQuality = quality;
                }
            }
        }

        #endregion
    }
}
