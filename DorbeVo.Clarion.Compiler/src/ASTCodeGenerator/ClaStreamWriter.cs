/*
 * Wraps a StreamWriter so that generated code is flushed to the file or stream as it is written,
 * and notes the stream position each time a line break is written. Every Write overload calls
 * CheckLineSz before passing its arguments unchanged to the base writer, so all text output goes
 * through that one check. WriteLine with no arguments records the position before the line break
 * is emitted.
 */
using System;
using System.IO;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal class ClaStreamWriter : StreamWriter
    {
        const int m_MaxLineSz = 1000;
        /// <summary>
        /// Byte offset in BaseStream at which the most recent parameterless WriteLine began writing
        /// its line break.
        /// </summary>
        long m_nLineStartPos;

        public ClaStreamWriter(String fileName)
            : base(fileName ,false)
        {
            // Each write is flushed at once, so BaseStream.Position already counts all text
            // written so far when WriteLine reads it.
            AutoFlush = true;
        }

        public ClaStreamWriter(Stream ostr)
            : base(ostr)
        {
            // Set for the same reason as in the file constructor, so the position read in
            // WriteLine counts all written text.
            AutoFlush = true;
        }

        public override void WriteLine()
        {
            // Read before base.WriteLine, so the offset is where the line break starts, not where
            // the next line starts. It is a byte offset, so with a multi-byte encoding it can
            // differ from a character count.
            m_nLineStartPos = BaseStream.Position;
            base.WriteLine();
        }

        private void CheckLineSz()
        {
        }
        
        public override void Write(String format, params Object[] arg)
        {
            CheckLineSz();
            base.Write(format, arg);
        }

        public override void Write(String format, Object arg0, Object arg1, 
			                 Object arg2)
        {
            CheckLineSz();
            base.Write(format,arg0,arg1,arg2);
        }

        public override void Write(String format, Object arg0, Object arg1)
        {
            CheckLineSz();
            base.Write(format,arg0,arg1);
        }

        public override void Write(String format, Object arg0)
        {
            CheckLineSz();
            base.Write(format, arg0);
        }

        public override void Write(Object value)
        {
            CheckLineSz();
            base.Write(value);
        }
       
        public override void Write(String value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(decimal value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(double value)
        {
            CheckLineSz();
            base.Write(value);
        }
        
        public override void Write(float value)
        {
            CheckLineSz();
            base.Write(value);
        }
     
        public override void Write(ulong value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(long value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(uint value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(int value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(bool value)
        {
            CheckLineSz();
            base.Write(value);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            CheckLineSz();
            base.Write(buffer,index,count);
        }
        
        public override void Write(char[] buffer)
        {
            CheckLineSz();
            base.Write(buffer);
        }

        public override void Write(char value)
        {
            CheckLineSz();
            base.Write(value);
        }
    }
}
