/*
 * Maps a parsed paper type index to a PaperKind through PaperInfo.m_KindTransform: no type gives
 * A4, an index past the table's end gives Custom, and index 9 gives A4.
 */
using System.Drawing.Printing;

namespace ReportConvert.TxrParser
{
    public struct Paper
    {

        public int? type;
        public int? width;
        public int? height;

        public PaperKind GetPaperKind()
        {
            if (type != null) {
                if (type >= PaperInfo.m_KindTransform.Length || type == null) {
                    return PaperKind.Custom;
                } else {
                    return PaperInfo.m_KindTransform[type.Value];
                }
            } else {
                return PaperKind.A4;
            }
        }
    }

}
