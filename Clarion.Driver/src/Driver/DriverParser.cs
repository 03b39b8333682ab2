/*
 * Turns a Clarion-style expression string into a tree of operation, function-call and range nodes
 * by recursive descent. The parser struct is the unmanaged face; each of its methods forwards to
 * the parser_ object found from the struct's own address, and parser_ keeps all scanning state in
 * that struct. subexpr resets the state, binds word operators and builtins into the scope, then
 * Parse primes one token with NextToken and descends through ParseExpr (OR, XOR), ParseE1 (AND),
 * ParseE2 (prefix NOT), ParseE3 (comparisons), ParseSimple (&), ParseE5 (+, -), ParseE6 (*, /, %),
 * ParseE7 (^), ParseE8 (unary signs) and ParsePrimary. Each level reads the current token left by
 * the level below and calls NextToken only to consume it. Once a token is to_error the scan stops
 * advancing, so the failure unwinds to Parse, which deletes the partial tree.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Clarion;

namespace Clarion.Driver
{
    // Families: DriverParser
    public unsafe struct parser :i_parser, I_ICOMPILER
    {
        /// <summary>
        /// Embedded compiler part: its `_` pointer is what this struct reports as its own address,
        /// and it holds the evaluator that ParsePrimary asks to validate function calls.
        /// </summary>
        private ICOMPILER ICOMPILER;
        /// <summary>
        /// Start of the text handed to subexpr; errpos and tail fall back to it, and error
        /// positions are measured from it.
        /// </summary>
        private sbyte* _original;
        /// <summary>
        /// Scan position: where the next token will be read from.
        /// </summary>
        private sbyte* _expression;
        /// <summary>
        /// Where scanning of the current token began, including any spaces before it; set at the
        /// top of each NextToken.
        /// </summary>
        private sbyte* _lexpression;
        /// <summary>
        /// Kind of the current token; to_error is sticky because NextToken returns at once while it
        /// is set.
        /// </summary>
        private token _this_token;
        /// <summary>
        /// Operator of the current token, meaningful only while this_token is to_operator.
        /// </summary>
        private node_operator _this_op;
        /// <summary>
        /// Node built for the current constant, picture or identifier token, taken over by
        /// ParsePrimary.
        /// </summary>
        private IVALUE* _this_node;
        /// <summary>
        /// Scope for this parse, taken from the context passed to subexpr.
        /// </summary>
        private scope* _context;

        /// <summary>
        /// Read and written through the embedded compiler part; the parser_ constructor stores it.
        /// </summary>
        public EVALUATOR* evaluator { get => this.ICOMPILER.evaluator; set { this.ICOMPILER.evaluator = value; } }
        public sbyte* original { get => _original; set { _original = value; } }
        public sbyte* expression { get => _expression; set { _expression = value; } }
        public sbyte* lexpression { get => _lexpression; set { _lexpression = value; } }
        public token this_token { get => _this_token; set { _this_token = value; } }
        public node_operator this_op { get => _this_op; set { _this_op = value; } }
        public IVALUE* this_node { get => _this_node; set { _this_node = value; } }
        public scope* context { get => _context; set { _context = value; } }

        // Explicit constructor.
        public static parser* @new(EVALUATOR* e)
            => new parser_(e)._;

        // Destructor.
        public void delete() => That.delete();

        // Return the pointer for the struct's current instance.
        public parser* _ => (parser*)this.ICOMPILER._;

        // Return the parser_ object managing the current instance.
        private parser_ That => (parser_)__Cla_Class.This((ulong)_);

        /// <summary>Parse error, with a single string such as %s replacement.</summary>
        public void error(int n, sbyte* s) => That.error(n, s);

        /// <summary>Parse error, with a string address, such as %s replacement.</summary>
        public void fatal(int n, sbyte* s) => That.fatal(n, s);

        /// <summary>See if 's' is an environment, variable, or function id.</summary>
        public void LookupId(sbyte* s) => That.LookupId(s);

        /// <summary>Get a string constant.</summary>
        public void GetString() => That.GetString();

        /// <summary>Set up a modulus operator token, continuing at the given pos.</summary>
        public void ParseModulus(sbyte* finger) => That.ParseModulus(finger);

        /// <summary>Parse index values following primary.</summary>
        public node* ParseIndex(node* primary) => That.ParseIndex(primary);

        // Return the first un-used character in the expression.
        public sbyte* errpos() => That.errpos();

        // Return the stub end... the end of consumed phrase.
        public sbyte* tail() => That.tail();

        // ICOMPILER routines

        // Setup any context variables.
        public void setup(ref ICONTEXT c) => That.setup(ref c);

        // Parse an expression, and return its value as a computational node.
        public IVALUE* compile(sbyte* s, ref ICONTEXT c) => That.compile(s, ref c);

        // The same as 'compile', but evaluation ends at non final ')' or end of string.
        public IVALUE* subexpr(ref sbyte* s, ref ICONTEXT c) => That.subexpr(ref s, ref c);
    }

    // The implementation class for parser.
    public partial class parser_ :ICOMPILER_ {

        /// <summary>
        /// Identifier buffer size in GetID; one byte is kept for the terminator, so at most 99
        /// characters are looked up.
        /// </summary>
        private const int MAX_ID= 100;
        /// <summary>
        /// Argument ceiling for the open-ended builtins CHOOSE and INLIST.
        /// </summary>
        private const int MAX_PARAM= 25;

        private static unsafe sbyte* HUGEREAL= null;

        public unsafe new parser* _ => (parser*)this.an; // Return parser* for this object.

        public unsafe parser_(EVALUATOR* e) {
            @const(sizeof(parser));
            _->evaluator = e;
        }

        // Setup any context variables.
        public override unsafe void setup(ref ICONTEXT CTX)
        {
            scope *context;

            // Binding is done only for a non-null context whose empty() returns non-zero;
            // otherwise the scope is left untouched.
            if (CTX._ == null || CTX.empty() == 0) {
                return;
            }

            context= (scope *) CTX._;

            // These words become operators, which ParseExpr, ParseE1 and ParseE2 recognize only by
            // the no_and, no_not, no_or and no_xor values.
            context->bind(__Cla_Class.C("AND"),node_operator.no_and);
            context->bind(__Cla_Class.C("NOT"),node_operator.no_not);
            context->bind(__Cla_Class.C("OR"),node_operator.no_or);
            context->bind(__Cla_Class.C("XOR"),node_operator.no_xor);
            // Each BIND gives a builtin its result type and two counts, evidently the argument
            // range; the second bounds the loop in ParsePrimary as maxparams, e.g. DATE takes
            // exactly 3 and CLOCK none.
            context->BIND(func_type.ft_abs,node_type.nt_real,1,1);
            context->BIND(func_type.ft_acos,node_type.nt_real,1,1);
            context->BIND(func_type.ft_age,node_type.nt_string,1,2);
            context->BIND(func_type.ft_all,node_type.nt_string,1,2);
            context->BIND(func_type.ft_asin,node_type.nt_real,1,1);
            context->BIND(func_type.ft_atan,node_type.nt_real,1,1);
            context->BIND(func_type.ft_band,node_type.nt_long,2,2);
            context->BIND(func_type.ft_bor,node_type.nt_long,2,2);
            context->BIND(func_type.ft_bshift,node_type.nt_long,2,2);
            context->BIND(func_type.ft_bxor,node_type.nt_long,2,2);
            context->BIND(func_type.ft_center,node_type.nt_string,1,2);
            context->BIND(func_type.ft_choose,node_type.nt_string,1,MAX_PARAM);
            context->BIND(func_type.ft_chr,node_type.nt_string,1,1);
            context->BIND(func_type.ft_clip,node_type.nt_string,1,1);
            context->BIND(func_type.ft_clock,node_type.nt_long,0,0);
            context->BIND(func_type.ft_cos,node_type.nt_real,1,1);
            context->BIND(func_type.ft_date,node_type.nt_long,3,3);
            context->BIND(func_type.ft_day,node_type.nt_long,1,1);
            context->BIND(func_type.ft_deformat,node_type.nt_string,1,2);
            context->BIND(func_type.ft_format,node_type.nt_string,2,2);
            context->BIND(func_type.ft_getini,node_type.nt_string,2,4);
            context->BIND(func_type.ft_inlist,node_type.nt_long,3,MAX_PARAM);
            context->BIND(func_type.ft_inrange,node_type.nt_long,3,3);
            context->BIND(func_type.ft_instring,node_type.nt_long,2,4);
            context->BIND(func_type.ft_int,node_type.nt_long,1,1);
            context->BIND(func_type.ft_left,node_type.nt_string,1,2);
            context->BIND(func_type.ft_len,node_type.nt_long,1,1);
            context->BIND(func_type.ft_log10,node_type.nt_real,1,1);
            context->BIND(func_type.ft_loge,node_type.nt_real,1,1);
            context->BIND(func_type.ft_longpath,node_type.nt_string,0,1);
            context->BIND(func_type.ft_lower,node_type.nt_string,1,1);
            context->BIND(func_type.ft_match,node_type.nt_long,2,3);
            context->BIND(func_type.ft_memory,node_type.nt_long,1,1);
            context->BIND(func_type.ft_month,node_type.nt_long,1,1);
            context->BIND(func_type.ft_null,node_type.nt_long,1,1);
            context->BIND(func_type.ft_numeric,node_type.nt_long,1,1);
            context->BIND(func_type.ft_path,node_type.nt_string,0,1);
            context->BIND(func_type.ft_quote,node_type.nt_string,2,2);
            context->BIND(func_type.ft_random,node_type.nt_long,2,2);
            context->BIND(func_type.ft_right,node_type.nt_string,1,2);
            context->BIND(func_type.ft_round,node_type.nt_real,2,2);
            context->BIND(func_type.ft_shortpath,node_type.nt_string,0,1);
            context->BIND(func_type.ft_sin,node_type.nt_real,1,1);
            // SQL is handled apart in ParsePrimary: its parentheses hold raw text read by
            // NextSQLStr, not parsed arguments.
            context->BIND(func_type.ft_sql,node_type.nt_boolean,0,0);
            context->BIND(func_type.ft_sqrt,node_type.nt_real,1,1);
            context->BIND(func_type.ft_strpos,node_type.nt_long,2,3);
            context->BIND(func_type.ft_sub,node_type.nt_string,1,3);
            context->BIND(func_type.ft_tan,node_type.nt_real,1,1);
            context->BIND(func_type.ft_today,node_type.nt_long,0,0);
            context->BIND(func_type.ft_unquote,node_type.nt_string,1,1);
            context->BIND(func_type.ft_upper,node_type.nt_string,1,1);
            context->BIND(func_type.ft_val,node_type.nt_long,1,1);
            context->BIND(func_type.ft_year,node_type.nt_long,1,1);
        }

        // Parse an expression, and return its value as a computational node.
        public override unsafe IVALUE* compile(sbyte *expr, ref ICONTEXT ctx)
        {
            // subexpr stops cleanly at a ')' that it cannot match, so anything short of to_end
            // here means leftover text; for "A+1)" the tree is deleted and null is returned.
            IVALUE* r= subexpr(ref expr, ref ctx);

            if (r != null && _->this_token != token.to_end) {
                r->delete();
                r= null;
            }

            return r;
        }

        // The same as 'compile', but evaluation ends at non final ')' or end of string.
        public override unsafe IVALUE *subexpr(ref sbyte *expr, ref ICONTEXT ctx)
        {
            _->original= expr;
            _->expression= expr;
            _->lexpression= expr;
            // Starting from to_end rather than to_error lets the first NextToken run.
            _->this_token= token.to_end;
            _->this_node= null;
            _->context= (scope *) ctx._;

            // Run on every parse, before any token is scanned, so the word operators and builtins
            // are in the scope when identifiers are looked up.
            setup(ref ctx);

            node *root= Parse();

            // Only a failure with no code already recorded gets the generic 1010, so a more
            // specific error raised during scanning is kept.
            if (root == null && _->this_token != token.to_end && Cla.ERRORCODE() == 0) {
                // Holds "at pos " (7 bytes) plus the decimal offset and terminator; if the failing
                // token began 12 bytes into the text, the message reads "at pos 12".
                sbyte *p= stackalloc sbyte[20];

                mem.strcpy(p,"at pos ");
                Cla.ltoa((int)(errpos()-_->original),&p[7],10);
                error(1010,p);
            }

            // On success the caller's pointer moves to where the unconsumed token starts, such as
            // the closing ')' of a subexpression; on failure it is set back to the start of the
            // text.
            expr= tail();

            return (IVALUE *) root;
        }

        // Return the first un-used character in the expression.
        public override unsafe sbyte* errpos()
        {
            // After an error, this is where scanning of the offending token began; otherwise the
            // whole text is reported from its start.
            if (_->this_token == token.to_error) {
                return _->lexpression;
            }

            return _->original;
        }

        // Return the stub end... the end of consumed phrase.
        public override unsafe sbyte* tail()
        {
            // The mirror of errpos: a successful parse has consumed everything before lexpression,
            // while a failed one has consumed nothing.
            if (_->this_token != token.to_error) {
                return _->lexpression;
            }

            return _->original;
        }

        // Parse error, with a single string such as "%s" replacement.
        public override unsafe void error(int errcode, sbyte* extra) {
            // Records the code without raising it; extra text is appended to the message only when
            // given.
            Cla.seterror(errcode);
            if (extra != null) {
                Cla.appendtoerror(extra);
            }
        }

        // Parse error, with a string address, such as "%s" replacement.
        public override unsafe void fatal(int errcode,sbyte *extra) {
            // Unlike error, this hands the code and text to the runtime error routine.
            Cla.rterr(errcode,extra);
        }

        // Build an identifier from the characters at the finger pos
        // and look it up, moving the finger past it.
        // Alphanumeric sequences may continue along _ and : boundaries.
        // With skipfirst, a one character prefix such as '?' is skipped.
        private unsafe void GetID(int skipfirst,int alphanumonly)
        {
            // NextToken calls this with expression still on the first character of the identifier,
            // so s marks the start of the word, including any '?' prefix.
            sbyte *s= _->expression;
            sbyte *e= _->expression;
            sbyte c;

            // For "?Name" the '?' is stepped over and the next character must be a letter; the '?'
            // itself stays part of the word passed to LookupId.
            if (skipfirst != 0) {
                c= *++e;
                if (!Cla.isalpha(c)) {
                  _->this_token= token.to_error;
                  return;
                }
            }

            // The first character was already checked by NextToken, so the loop pre-increments
            // before testing; with alphanumonly zero, "Cus:Name" and "A_B" scan as one identifier.
            do {
                c= *++e;
            } while (Cla.isalnum(c) || (alphanumonly == 0 && (c == '_' || c == ':')));
            // At most one trailing '#', '$' or '"' is taken in, so "Total$" is looked up as
            // "Total$".
            if (alphanumonly == 0 ) {
                if (c == '#' ||  c == '$' || c == '\"') {  // a suffix
                    e++;                  // allow '#', '$' or '"' following 0 or more chars
                }
            }

            // Over-long identifiers are cut to 99 characters for the lookup, but expression still
            // moves past the whole identifier.
            uint i = (uint)(e - s);
            if (i >= MAX_ID) {
                i= (MAX_ID - 1);
            }

            sbyte *word = stackalloc sbyte[MAX_ID];
            mem.cpy(word,s,i);
			word[i] = 0;

            LookupId(word);
            _->expression= e;

        }

        // Parse modulus args...
        public unsafe void ParseModulus(sbyte *finger)
        {
            // NextToken passes a finger already past the '%', so scanning resumes right after it.
            _->this_token= token.to_operator;
            _->this_op= node_operator.no_modulus;
            _->expression= finger;
        }

        // Skip spaces, detect and build the next token.
        private unsafe void NextToken()
        {
            if (_->this_token == token.to_error) {
                return;
            }

            // Recorded before the spaces are skipped, so errpos and tail point at the gap ahead of
            // the token.
            _->lexpression= _->expression;

            while (Cla.isspace(*_->expression)) {
                _->expression++;
            }

            // The scan runs on a local copy; single-character tokens commit it at the end, while
            // the GetID, GetNumber, GetString and GetPicture branches start from expression
            // itself.
            sbyte *_finger_= _->expression;
            sbyte c= *_finger_++;

            // Word operators such as AND and OR arrive here too, since they begin like
            // identifiers.
            if (Cla.isalpha(c) || c == '_') {
                GetID(0,0);
                return;
            }

            // A leading '.' starts a number, as in ".5".
            if (Cla.isdigit(c) || c == '.') {
                GetNumber();
                return;
            }

            switch ((char)c) {
            case '?':
                GetID(1,0);
                return;

            case '\'':
                GetString();
                return;

            case '@':
                GetPicture();
                return;

            // End of text; the terminator is the only way to get to_end.
            case '\0' :
                _->this_token= token.to_end;
                break;

            case '+' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_add;
                break;

            case '-' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_sub;
                break;

            case '*' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_mul;
                break;

            case '/' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_div;
                break;

            // '~' is reported as no_not; ParseE2 takes it as a prefix and ParseE3 joins it with a
            // following '=', '<' or '>'.
            case '~' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_not;
                break;

            // '<', '>' and '=' are single tokens here; ParseE3 joins pairs such as "<=" or "<>".
            case '<' :
                _->this_token= token.to_operator;

                _->this_op= node_operator.no_lt;
                break;

            case '>' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_gt;
                break;

            case '=' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_eq;
                break;

            case '&' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_concat;
                break;

            case '(' :
                _->this_token= token.to_lparen;
                break;

            case ')' :
                _->this_token= token.to_rparen;
                break;

            case '[' :
                _->this_token= token.to_lsq;
                break;

            case ']' :
                _->this_token= token.to_rsq;
                break;

            // Comma and colon are operator tokens so that ParseExpr stops at them and leaves them
            // to ParseIndex and the argument loop in ParsePrimary.
            case ',' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_comma;
                break;

            case ':' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_colon;
                break;

            case '^' :
                _->this_token= token.to_operator;
                _->this_op= node_operator.no_power;
                break;

            // ParseModulus sets expression itself, so this returns before the commit below.
            case '%' :
                ParseModulus(_finger_);
                return;

            // Any other character sets the sticky error, which freezes lexpression at this token
            // for errpos.
            default :
                _->this_token= token.to_error;
                break;
            }
            _->expression= _finger_;
        }

        // Parse [] subscripts, separated by commas, or a ':' range,
        // following a primary.
        public unsafe node *ParseIndex(node *primary)
        {
            // Subscripts are taken only when the current token is '['; otherwise the primary comes
            // back unchanged.
            node *list = primary;
            if (_->this_token == token.to_lsq) {
                // Each comma-separated subscript wraps the tree so far: "A[1,2]" becomes
                // index(index(A,1),2).
                do {
                    NextToken();
                    node *cur = ParseExpr();
                    // A colon turns the last subscript into a range and ends the list: "S[2:5]"
                    // becomes range(S,2,5), and "]" must follow directly.
                    if (_->this_token == token.to_operator && _->this_op == node_operator.no_colon) {
                        // continue Range
                        NextToken();
                        triop *range;
                        range= triop.@new(node_kind.nk_binaryop,node_type.nt_string);
                        range->op= node_operator.no_range;
                        range->left= list;
                        range->right= cur;
                        range->far_right= ParseExpr();
                        list = (node*)range;
                        break;
                    }

                    operation *ind;
                    // An index node takes the type of what it indexes, while a range is always a
                    // string.
                    ind= operation.@new(node_kind.nk_binaryop,list->type);
                    ind->op= node_operator.no_index;
                    ind->left= list;
                    ind->right= cur;
                    list = (node*)ind;
                } while (_->this_token == token.to_operator && _->this_op == node_operator.no_comma);
                // A missing ']' leaves the tree built so far to the caller, with the error flag
                // set so Parse deletes it.
                if (_->this_token != token.to_rsq) {
                    _->this_token= token.to_error;
                    return list;
                }
                NextToken();
            }
            return list;
        }

        // Parse a primary expression...
        private unsafe node *ParsePrimary()
        {
            node *R;

            // A parenthesized expression must end in ')'; the inner tree is deleted otherwise.
            if (_->this_token == token.to_lparen) {
                NextToken();
                R= ParseExpr();
                if (R != null && _->this_token == token.to_rparen) {
                    NextToken();
                    return R;
                }
                if (R != null) {
                    R->delete();
                }
                _->this_token= token.to_error;
                return null;
            }

            // The constant's node is kept aside because NextToken may build a new node if another
            // operand follows at once.
            if (_->this_token == token.to_const || _->this_token == token.to_picture) {
                IVALUE *numberORpicture= _->this_node;
                NextToken();
                // A changed this_node means two operands in a row, as in "1 2"; the second is
                // deleted, the first restored for Parse to delete, and the error flag set.
                if (_->this_node != numberORpicture) {
                    _->this_node->delete();
                    _->this_node= numberORpicture;
                    _->this_token= token.to_error;
                }
                return (node *) _->this_node;
            }

            // A named token is returned as it stands, with no subscripts or arguments.
            if (_->this_token == token.to_named) {
                R= (node *) _->this_node;
                NextToken();
                return R;
            }

            // Variables (ufo kinds) may carry subscripts; any other identifier has to be a
            // function call.
            if (_->this_token == token.to_ident) {
                uint k= _->this_node->Kind();
                if (k == (uint)node_kind.nk_ufo || k == (uint)node_kind.nk_externufo) {
                    R= (node *) _->this_node;
                    NextToken();
                    if (_->this_token == token.to_lsq || _->this_token == token.to_lparen) {
                        R= ParseIndex(R);
                    }
                    return R;
                }

                NextToken();
                if (_->this_token == token.to_lparen) {

                    // Anything other than a variable is treated as a function call node from here
                    // on.
                    function_call *f= (function_call *) _->this_node;

                    // For SQL the text inside the parentheses is read raw and must be followed by
                    // ')'.
                    if (f->func == func_type.ft_sql) {

                        sql_statement *s= (sql_statement *) _->this_node;

                        s->sqlstr= NextSQLStr();
                        NextToken();
                        if (_->this_token == token.to_rparen) {
                            NextToken();
                            return (node *) s;
                        }

                        s->delete();

                    } else {

                        // Consumes '('; a following ')' gives an empty list, as in "CLOCK()", with
                        // p left at 0.
                        NextToken();
                        int p= 0;
                        if (_->this_token != token.to_rparen) {
                            // A comma in place of an argument stores null, so "SUB(,2)" yields
                            // params[0]=null, params[1]=2 and p=2; more than maxparams arguments
                            // leave a comma where ')' is needed and fail.
                            while (p < f->maxparams) {
                                if (_->this_token == token.to_operator
                                    && _->this_op == node_operator.no_comma) {
                                    f->@params[p]= null;// omitted parameter
                                } else {
                                    f->@params[p]= ParseExpr();
                                }
                                p++;
                                if (_->this_token != token.to_operator
                                    || _->this_op != node_operator.no_comma) {
                                    break;
                                }
                                NextToken();
                            }
                        }
                        // The evaluator checks the argument count p against the function; a call
                        // it rejects is deleted.
                        if (_->this_token == token.to_rparen) {
                            NextToken();
                            if (_->evaluator->IsValid((IVALUE*) f, p) != 0) {
                                // A bound variable comes as NAME('NAME') and may be sliced
                                // like a variable, so the call can take subscripts too.
                                return ParseIndex((node*) f);
                            }
                        }

                        // Error
                        f->delete();
                    }
                }
            }

            // Every path that builds no primary ends here with the sticky error.
            _->this_token= token.to_error;
            return null;
        }

        // Parse unary signs E8.
        private unsafe node *ParseE8()
        {
            // Parity flips on each '-' and '+' is skipped, so "--X" yields X with no node, and
            // "-+-X" likewise; any other operator is an error.
            sbyte parity= 0;

            while (_->this_token == token.to_operator) {
                if (_->this_op == node_operator.no_sub) {
                    parity= (sbyte) ~ parity;
                } else if (_->this_op != node_operator.no_add) {
                    _->this_token= token.to_error;
                    return null;
                }
                NextToken();
            }

            node *primary= ParsePrimary();

            if (parity == 0) {
                return primary;
            }

            // Negation is always typed real.
            operation *r= operation.@new(node_kind.nk_unaryop,node_type.nt_real);
            r->op= node_operator.no_negate; // A-(-B)==A+B or A+(-B)==A-B
            r->left= primary;

            return (node *) r;
        }

        // Parse E7 expressions <^><E8>, left to right.
        private unsafe node *ParseE7()
        {
            node *primL;
            node *primR;
            operation *o;

            primL= ParseE8();
            // Unary signs bind tighter than '^', so "-2^2" is (-2)^2 = 4, and '^' groups left, so
            // "2^3^2" is (2^3)^2 = 64.
            while (_->this_token == token.to_operator
                   && _->this_op == node_operator.no_power) {

                NextToken();
                primR= ParseE8();
                o= operation.@new(node_kind.nk_binaryop,node_type.nt_real);
                o->op= node_operator.no_power;
                o->left= primL;
                o->right= primR;
                primL= (node *) o;
            }

            return primL;
        }

        // Parse E6 expressions <*||/||%><E7>.
        private unsafe node *ParseE6()
        {
            node *n= ParseE7();

            // Left-associative: "8/4/2" is (8/4)/2 = 1; '%' comes here as no_modulus from
            // ParseModulus.
            while (_->this_token == token.to_operator
                   && (_->this_op == node_operator.no_mul
                       || _->this_op == node_operator.no_div
                       || _->this_op == node_operator.no_modulus ) ) {
                operation *o;

                o= operation.@new(node_kind.nk_binaryop,node_type.nt_real);
                o->op= _->this_op;
                o->left= n;

                NextToken();
                node *r= ParseE7();
                o->right= r;
                n= (node *) o;
            }
            return n;
        }

        // Parse E5 expressions <+||-><E6>.
        private unsafe node *ParseE5()
        {
            node *n= ParseE6();

            // Left-associative: "1-2+3" is (1-2)+3 = 2.
            while (_->this_token == token.to_operator &&
                   (_->this_op == node_operator.no_add
                    || _->this_op == node_operator.no_sub)) {
                operation *o= operation.@new(node_kind.nk_binaryop,node_type.nt_real);

                o->op= _->this_op;
                o->left= n;
                NextToken();
                node *next= ParseE6();
                o->right= next;
                n= (node *) o;
            }
            return n;
        }

        // Parse E4 expressions <E5> ... <&><E5> ... .
        private unsafe node *ParseSimple()
        {
            node *R= ParseE5();

            // '&' binds looser than arithmetic, so "A & 1+2" concatenates A with the sum.
            while (_->this_token == token.to_operator &&
                   _->this_op == node_operator.no_concat) {
                operation *o;

                NextToken();
                node *L2= ParseE5();
                o= operation.@new(node_kind.nk_binaryop,node_type.nt_string);
                o->op= node_operator.no_concat;
                o->left= R;
                o->right= L2;
                R= (node *) o;
            }
            return R;
        }

        // Parse E3 expressions <E4> ... <(!)&||!|=><E4> ... .
        private unsafe node *ParseE3()
        {
            node *R= ParseSimple();

            // '>', '<' and '=' start a comparison; a leading '~' does too, for example "~=".
            while (_->this_token == token.to_operator &&
                   (_->this_op == node_operator.no_gt || _->this_op == node_operator.no_lt || _->this_op == node_operator.no_eq
                    || _->this_op == node_operator.no_not)) {
                operation *o;

                // Comparisons group left, so "A<B=C" is (A<B)=C.
                o= operation.@new(node_kind.nk_binaryop,node_type.nt_boolean);
                o->op= _->this_op;
                o->left= R;
                NextToken();

                // convert two symbols into one for compound compare operators...
                if (_->this_token == token.to_operator) {
                    if (o->op == node_operator.no_lt) {
                        if (_->this_op == node_operator.no_gt) {
                            o->op= node_operator.no_neq;
                        } else if (_->this_op == node_operator.no_eq) {
                            o->op= node_operator.no_leq;
                        }
                    }
                    if (o->op == node_operator.no_gt
                        && _->this_op == node_operator.no_eq) {
                        o->op= node_operator.no_geq;
                    }
                    if (o->op == node_operator.no_eq) {
                        if (_->this_op == node_operator.no_lt) {
                            o->op= node_operator.no_leq;
                        } else if (_->this_op == node_operator.no_gt) {
                            o->op= node_operator.no_geq;
                        }
                    }
                    if (o->op == node_operator.no_not) {
                        if (_->this_op == node_operator.no_eq) {
                            o->op= node_operator.no_neq;
                        } else if (_->this_op == node_operator.no_lt) {
                            o->op= node_operator.no_geq;
                        } else if (_->this_op == node_operator.no_gt) {
                            o->op= node_operator.no_leq;
                        }
                    }
                    // The second symbol is consumed only when a pair was joined, so in "A<-1" the
                    // '-' is left to ParseSimple as a sign.
                    if (o->op == node_operator.no_geq ||
                        o->op == node_operator.no_leq ||
                        o->op == node_operator.no_neq) {
                        NextToken();
                    }
                }

                node *expr= ParseSimple();
                o->right= expr;
                R= (node *) o;
            }

            return R;
        }

        // Parse E2 expressions <!><E3>...<...>...<!=><...><EOL>.
        private unsafe node *ParseE2()
        {
            sbyte unary= 0;

            // Each prefix NOT or '~' flips the flag; "NOT NOT A" yields A with no node, and "NOT
            // A=B" negates the whole comparison.
            while (_->this_token == token.to_operator &&
                   _->this_op == node_operator.no_not) {
                NextToken();
                unary= (sbyte) ~unary;
            }

            node *R= ParseE3();

            if (unary != 0) {
                operation *o= operation.@new(node_kind.nk_unaryop,node_type.nt_boolean);

                o->left= R;
                o->op= node_operator.no_not;
                return (node *) o;
            }

            return R;
        }

        // Parse E1 expressions <E2><&&>...<&&><E2>...<EOL>.
        private unsafe node *ParseE1()
        {
            node *R= ParseE2();

            // AND binds tighter than OR, so "A OR B AND C" is A OR (B AND C).
            while (_->this_token == token.to_operator &&
                   _->this_op == node_operator.no_and) {
                operation *o= operation.@new(node_kind.nk_binaryop,node_type.nt_boolean);

                NextToken();
                node *t= ParseE2();
                o->left= R;
                o->right= t;
                o->op= node_operator.no_and;
                R= (node *) o;
            }

            return R;
        }

        // Parse OR and XOR expressions of E1, ending at ',' or ':'.
        private unsafe node *ParseExpr()
        {
            node *R= ParseE1();
            // Comma, colon and non-operator tokens such as ')' end the expression for the caller;
            // any other operator here is an error, which also ends the loop.
            while (_->this_token == token.to_operator
                && _->this_op != node_operator.no_comma
                && _->this_op != node_operator.no_colon
            ) {
                if (_->this_op == node_operator.no_or || _->this_op == node_operator.no_xor) {
                    operation *o= operation.@new(node_kind.nk_binaryop,node_type.nt_boolean);
                    o->left= R;
                    o->op= _->this_op;
                    NextToken();
                    node *t= ParseE1();
                    o->right= t;
                    R= (node *) o;
                } else {
                    _->this_token= token.to_error;
                }
            }

            return R;
        }

        // Parse an expression into a computigraph, and return that.
        private unsafe node *Parse()
        {
            // Primes the first token, because each Parse level expects the current token already
            // scanned.
            NextToken();
            node *R= ParseExpr();

            if (_->this_token == token.to_error) {
                if (R != null) {
                    R->delete();
                }
                R= null;
            }

            return R;
        }
    }
}
