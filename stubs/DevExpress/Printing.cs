// Stand-in for the export options of the report library's printing layer (DevExpress.XtraPrinting).
using System.Drawing.Imaging;

namespace DevExpress.XtraPrinting
{
    public enum PdfJpegImageQuality
    {
        Lowest = 10,
        Low = 25,
        Medium = 50,
        High = 75,
        Highest = 100
    }

    public class ImageExportOptions
    {
        public ImageExportOptions()
        {
            Format = ImageFormat.Png;
        }

        public ImageFormat Format { get; set; }
    }

    public class PdfDocumentOptions
    {
        public string Application { get; set; }
        public string Author { get; set; }
        public string Keywords { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
    }

    public class PdfExportOptions
    {
        public PdfExportOptions()
        {
            DocumentOptions = new PdfDocumentOptions();
            ImageQuality = PdfJpegImageQuality.Highest;
            Compressed = true;
        }

        public bool Compressed { get; set; }
        public PdfDocumentOptions DocumentOptions { get; private set; }
        public string PageRange { get; set; }
        public PdfJpegImageQuality ImageQuality { get; set; }
    }

    public class ExportOptions
    {
        public ExportOptions()
        {
            Image = new ImageExportOptions();
            Pdf = new PdfExportOptions();
        }

        public ImageExportOptions Image { get; private set; }
        public PdfExportOptions Pdf { get; private set; }
    }
}

namespace DevExpress.XtraReports.Parameters
{
    public enum ParameterType
    {
        String
    }

    public class Parameter
    {
        public Parameter()
        {
            Visible = true;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public ParameterType ParameterType { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; }
    }

    public class ParameterCollection : System.Collections.ObjectModel.Collection<Parameter>
    {
        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter p in this)
                    if (p.Name == name)
                        return p;
                return null;
            }
        }
    }
}
