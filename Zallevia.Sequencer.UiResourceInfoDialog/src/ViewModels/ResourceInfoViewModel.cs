/*
 * Turns a project's resource data for one argument type into bindable content for the info dialog:
 * a header text, images and text lines. SetArgumentType rebuilds everything through UpdateInfoBox,
 * which first clears both collections. Input and Output also get two built-in images from this
 * assembly. After that the project's own pictures and texts are appended. Picture byte arrays are
 * decoded by LoadImage into frozen bitmaps.
 */
using Zallevia.CustomWindow;
using Zallevia.Sequencer.Entities;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Language;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows;

namespace Zallevia.Sequencer.UiResourceInfoDialog.ViewModels
{
    public class ResourceInfoViewModel : BindableBase
    {
        private ArgumentTypes _currentArgumentType;
        private string _infoHeaderText;

        /// <summary>
        /// The view refills these collections in place and does not replace them, so bound views
        /// receive change notifications.
        /// </summary>
        public ObservableCollection<string> InfoDisplayStrings { get; set; }
        public ObservableCollection<ImageSource> InfoDisplayImages { get; set; }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public string InfoHeaderText
        {
            get { return _infoHeaderText; }
            set
            {
                SetProperty(ref _infoHeaderText, value);
            }
        }
        
        public ResourceInfoViewModel()
        {
            InfoDisplayImages = new ObservableCollection<ImageSource>();
            InfoDisplayStrings = new ObservableCollection<string>();
        }

        /// <summary>
        /// Entry point used by the dialog service. Each call discards the previous content and
        /// loads it again from the given project.
        /// </summary>
        public void SetArgumentType(Project selectedProject, ArgumentTypes argumentType)
        {
            _currentArgumentType = argumentType;
            UpdateInfoBox(selectedProject, argumentType);
        }
        
        private void UpdateInfoBox(Project selectedProject, ArgumentTypes argumentType)
        {
            var assemblyName = typeof(ResourceInfoViewModel).Assembly.GetName().Name;

            InfoDisplayImages.Clear();
            InfoDisplayStrings.Clear();

            // Argument types without a case here keep the previous header text.
            switch (argumentType)
            {
                case ArgumentTypes.Input:
                    {
                        InfoHeaderText = LanguageRes.Input;
                        // For Input, the two built-in images come before any images from the
                        // project.
                        InfoDisplayImages.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Input_1.jpg")));
                        InfoDisplayImages.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Input_2.jpg")));
                    }
                    break;
                case ArgumentTypes.Output:
                    {
                        InfoHeaderText = LanguageRes.Output;
                        InfoDisplayImages.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Output_1.jpg")));
                        InfoDisplayImages.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Output_2.jpg")));
                    }
                    break;
                case ArgumentTypes.Flag:
                    InfoHeaderText = LanguageRes.Flag;
                    break;
                case ArgumentTypes.Real:
                    InfoHeaderText = LanguageRes.Real;
                    break;
                case ArgumentTypes.Integer:
                    InfoHeaderText = LanguageRes.Integer;
                    break;
                case ArgumentTypes.Timer:
                    InfoHeaderText = LanguageRes.Timer;
                    break;
                case ArgumentTypes.Cnc:
                    InfoHeaderText = LanguageRes.Cnc;
                    break;
                    
            }

            // Key used to look up the project's resource table. It stays empty for argument types
            // that have no case below.
            string resourcesType = "" ;

            switch (argumentType)
            {
                case ArgumentTypes.Input:
                    {
                        resourcesType = "Input";
                    }
                    break;
                case ArgumentTypes.Output:
                    {
                        resourcesType = "Output";
                    }
                    break;
                case ArgumentTypes.Flag:
                    resourcesType = "Flag";
                    break;
                case ArgumentTypes.Real:
                    resourcesType = "Real";
                    break;
                case ArgumentTypes.Integer:
                    resourcesType = "Integer";
                    break;
                case ArgumentTypes.Timer:
                    resourcesType = "Timer";
                    break;                    
                case ArgumentTypes.Cnc:
                    resourcesType = "Cnc";
                    break;
            }

            ResourceType resourceType;
            
            // The lookup's out parameter supplies the picture and text lists read below.
            selectedProject.ResourceTable.GetArgumentList(resourcesType, out resourceType);
            
            // A null or empty picture entry makes LoadImage return null, and that null is still
            // added as an item.
            foreach (var entryList in resourceType.InformationPictureList)
            {
                InfoDisplayImages.Add(LoadImage(entryList));
            }

            foreach (var entryText in resourceType.InformationTextList)
            {
                InfoDisplayStrings.Add(entryText);
            }

        }

        /// <summary>
        /// Decodes encoded image bytes, such as JPEG or PNG, into a BitmapImage. It returns null
        /// for null or zero-length input.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            using (var mem = new System.IO.MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat;
                // OnLoad reads all pixel data during EndInit. This allows the using block to
                // dispose the stream before the image is used.
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // StreamSource is the only source, so there is no URI to load from.
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            // Freezing makes the bitmap immutable, so it can be used from threads other than the
            // one that created it.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Converts a System.Drawing bitmap to WPF. The bitmap is encoded as BMP into a memory
        /// stream and decoded from there with OnLoad caching.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                // The stream must be rewound after the save, because the decoder reads from the
                // current position.
                memory.Position = 0;
                System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }
    }
    

}
