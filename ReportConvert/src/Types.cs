using System.Drawing.Printing;
