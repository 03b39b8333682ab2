using System;
using System.Globalization;
using System.Text;

namespace Clarion.Driver
{
    /// <summary>
    /// The error numbers the evaluator sets for a name it cannot resolve: 1011, Variable Not
    /// Found in the runtime's error texts (Cla.cs).
    /// </summary>
    public enum node_status
    {
        NS_NOCONTEXT = 1011,       // no names can be looked up
        NS_NOCONTEXTENTRY = 1011,  // the name is not bound
    }

    // The tokens of the parser that read names, strings, numbers, pictures and SQL text.
    public partial class parser_
    {
        /// <summary>
        /// Looks the word up in the context: an operator word gives an operator token, a bound
        /// expression a named token, and a variable or function a node; an unknown word is an
        /// error.
        /// </summary>
        public unsafe void LookupId(sbyte* s)
        {
            ICONTEXTENTRY* entry = _->context == null ? null : _->context->find(s);
            if (entry == null)
            {
                if (Cla.ERRORCODE() == 0)
                    error((int)node_status.NS_NOCONTEXTENTRY, s);
                _->this_token = token.to_error;
                return;
            }

            bnode* b = (bnode*)entry;
            switch (b->kind)
            {
                case node_kind.nk_binaryop:
                    _->this_token = token.to_operator;
                    _->this_op = b->op;
                    return;
                case node_kind.nk_tree:
                    _->this_node = b->tree;
                    _->this_token = token.to_named;
                    return;
            }

            _->this_node = (IVALUE*)node.New(ref *_->evaluator, ref *entry);
            _->this_token = _->this_node == null ? token.to_error : token.to_ident;
        }

        /// <summary>
        /// A string constant between single quotes; a doubled quote stands for one quote. A string
        /// without its closing quote is an error.
        /// </summary>
        public unsafe void GetString()
        {
            sbyte* p = _->expression + 1;
            StringBuilder sb = new StringBuilder();
            for (;;)
            {
                if (*p == 0)
                {
                    _->this_token = token.to_error;
                    return;
                }
                if (*p == '\'')
                {
                    if (p[1] != '\'')
                        break;
                    p++;
                }
                sb.Append((char)(byte)*p);
                p++;
            }
            _->expression = p + 1;
            MakeTextConstant(node_type.nt_string, sb.ToString());
        }

        /// <summary>
        /// A number: digits with an optional fraction and exponent, or an integer with a radix
        /// suffix (h hex, b binary, o or q octal). A whole number that fits a LONG is a long
        /// constant, any other a real one.
        /// </summary>
        private unsafe void GetNumber()
        {
            sbyte* p = _->expression;
            sbyte* start = p;
            while (Cla.isalnum(*p))
                p++;
            string word = new string(start, 0, (int)(p - start));

            char last = word.Length > 0 ? char.ToLowerInvariant(word[word.Length - 1]) : ' ';
            int radix = last == 'h' ? 16 : (last == 'b' ? 2 : (last == 'o' || last == 'q' ? 8 : 0));
            if (radix != 0 && word.Length > 1)
            {
                try
                {
                    MakeLongConstant((int)Convert.ToUInt32(word.Substring(0, word.Length - 1), radix));
                    _->expression = p;
                    return;
                }
                catch (FormatException)
                {
                }
                catch (ArgumentException)
                {
                }
                catch (OverflowException)
                {
                }
            }

            p = start;
            while (Cla.isdigit(*p))
                p++;
            bool real = false;
            if (*p == '.')
            {
                real = true;
                p++;
                while (Cla.isdigit(*p))
                    p++;
            }
            if ((*p == 'e' || *p == 'E') && (Cla.isdigit(p[1]) || ((p[1] == '-' || p[1] == '+') && Cla.isdigit(p[2]))))
            {
                real = true;
                p += 2;
                while (Cla.isdigit(*p))
                    p++;
            }
            if (Cla.isalpha(*p) || *p == '_' || p == start || (p == start + 1 && *start == '.'))
            {
                _->this_token = token.to_error;
                return;
            }
            string text = new string(start, 0, (int)(p - start));
            _->expression = p;

            double d = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (!real && d <= int.MaxValue)
            {
                MakeLongConstant((int)d);
                return;
            }
            constant* c = constant.@new(node_kind.nk_const, node_type.nt_real);
            c->real = d;
            _->this_node = (IVALUE*)c;
            _->this_token = token.to_const;
        }

        /// <summary>
        /// A picture: '@' and the characters up to a blank, a comma or a closing parenthesis. The
        /// constant holds it without the '@'.
        /// </summary>
        private unsafe void GetPicture()
        {
            sbyte* p = _->expression + 1;
            sbyte* start = p;
            while (*p != 0 && *p != ' ' && *p != ',' && *p != ')')
                p++;
            if (p == start)
            {
                _->this_token = token.to_error;
                return;
            }
            string pic = new string(start, 0, (int)(p - start));
            _->expression = p;
            MakeTextConstant(node_type.nt_picture, pic);
            _->this_token = token.to_picture;
        }

        /// <summary>
        /// The raw text of a SQL(...) call up to its closing parenthesis, quoted parts and nested
        /// parentheses kept; the finger is left on the ')'.
        /// </summary>
        private unsafe sbyte* NextSQLStr()
        {
            sbyte* p = _->expression;
            while (Cla.isspace(*p))
                p++;
            sbyte* start = p;
            int depth = 0;
            bool quoted = false;
            for (; *p != 0; p++)
            {
                if (quoted)
                {
                    if (*p == '\'')
                        quoted = false;
                    continue;
                }
                if (*p == '\'')
                    quoted = true;
                else if (*p == '(')
                    depth++;
                else if (*p == ')')
                {
                    if (depth == 0)
                        break;
                    depth--;
                }
            }
            _->expression = p;
            return mem.strdup(start, (int)(p - start));
        }

        private unsafe void MakeLongConstant(int v)
        {
            constant* c = constant.@new(node_kind.nk_const, node_type.nt_long);
            c->integer = v;
            _->this_node = (IVALUE*)c;
            _->this_token = token.to_const;
        }

        private unsafe void MakeTextConstant(node_type t, string s)
        {
            constant* c = constant.@new(node_kind.nk_const, t);
            c->@string = mem.strdup(s);
            _->this_node = (IVALUE*)c;
            _->this_token = token.to_const;
        }
    }
}
