/*
 * Parses the REPORTS section as a recursive descent over the LexAnalyzer's tokens and reports what
 * it finds to an IParseListener instead of building a tree. Parse reads each report header line,
 * then ParseBands reads its bands, ParseBreak handles BREAK, HEADER, DETAIL and FOOTER and nests
 * itself for breaks, ParseBand reads band attributes, and ParseControls with ParseControlAttribs
 * reads the controls inside a band. The only shared state is the analyzer: a successful Match call
 * moves past a token, LastMatchedToken must be read right after that match, and a failed Match
 * leaves the token for the next test. Listener calls come in pairs (OnReportParsing then
 * OnReportParsed, OnBandParsing then OnBandParsed) with the inner items reported in between.
 */
using System;
using System.Collections.Generic;

namespace ReportConvert.TxrParser
{
    // parser of the Reports section
    public class ReportsSectionHandler : SectionHandlerBase
    {
        /// <summary>
        /// Reads reports until it sees a token that is neither a label nor a blank line, and leaves
        /// that token unconsumed for the section-level caller.
        /// </summary>
        public override void Parse(LexAnalyzer analyzer, IParseListener listener)
        {
            while (true)
            {
                // Each report header starts with a label that becomes the report name, followed by
                // the REPORT keyword.
                if (analyzer.MatchToken(Tokens.Label))
                {
                    string reportName = analyzer.LastMatchedToken.Text;
                    string comment = null;
                    // Nullable and flag values stay null or false unless their keyword appears;
                    // AT, FontInfo, Margins and Paper start as new default objects, so the
                    // listener gets those even for a bare header.
                    int? lineWidth = null;
                    bool landscape = false;
                    MeasureUnits measureUnit = MeasureUnits.None;
                    AT at = new AT();
                    int? color = null;
                    FontInfo font = new FontInfo();
                    Margins margins = new Margins();
                    Paper paper = new Paper();

                    analyzer.AssertIdentToken(StandardTokenId.TK_REPORT);
                    // key, if target RTF only
                    if (analyzer.MatchToken(Tokens.OpenRnd))
                    {
                        // The key string inside the brackets is optional; the closing bracket is
                        // asserted whenever an opening bracket was matched.
                        analyzer.MatchToken(Tokens.String);
                        analyzer.AssertToken(Tokens.CloseRnd);
                    }
                    // prameters
                    while (analyzer.MatchToken(Tokens.Comma))
                    {
                        // Each comma brings one keyword, and a repeated keyword overwrites the
                        // earlier value. An unknown word after a comma is not consumed here, so
                        // the next Comma test fails and the list ends at that word.
                        if (analyzer.MatchIdentToken(StandardTokenId.TK_AT))
                        {
                            at = ParseAT(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_FONT))
                        {
                            font = ParseFONT(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PRE))
                        {
                            // PRE and PREVIEW take their parameters off the stream so parsing can
                            // go on, but the values are dropped.
                            ParseAttribParams(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PREVIEW))
                        {
                            ParseAttribParams(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAPER))
                        {
                            paper = ParsePaper(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_MARGINS))
                        {
                            margins = ParseMargins(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_LANDSCAPE))
                        {
                            landscape = true;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_THOUS))
                        {
                            // The three units share one variable, so the last one listed wins: a
                            // header with THOUS and then MM ends with MeasureUnits.MM.
                            measureUnit = MeasureUnits.Thous;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_MM))
                        {
                            measureUnit = MeasureUnits.MM;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_POINTS))
                        {
                            measureUnit = MeasureUnits.Points;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINE))
                        {
                            // LINE on the report header feeds lineWidth, while COLOR below feeds
                            // color; both stay null if absent.
                            lineWidth = ParseNumberParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_COLOR))
                        {
                            color = ParseNumberParam(analyzer);
                        }
                    } // END while (analyzer.MatchToken(Tokens.Comma))

                    // check if the comment
                    if (analyzer.MatchToken(Tokens.Comment))
                    {
                        // A trailing comment is the last thing allowed before the end of the
                        // header line.
                        comment = analyzer.LastMatchedToken.Text;
                    }
                    // report header done
                    if (analyzer.MatchToken(Tokens.EndOfLine))
                    {
                        // The header is announced before any band is parsed, so the listener can
                        // open the report before band and control events arrive.
                        listener.OnReportParsing(reportName, at, font, margins, lineWidth, color, landscape, comment, measureUnit, paper);

                        // ParseBands returns on the first token it can't place, which must be the
                        // END of this report.
                        ParseBands(analyzer, listener);

                        analyzer.AssertIdentToken(StandardTokenId.TK_END);
                        // The line break after END is optional, because the outer loop also skips
                        // blank lines.
                        analyzer.MatchToken(Tokens.EndOfLine);

                        // Closes the report opened by OnReportParsing after its END has been
                        // asserted.
                        listener.OnReportParsed();
                    }
                    else
                    {
                        // A header line that doesn't end where expected is reported through the
                        // analyzer; no listener call is made for this report, and the loop tries
                        // the next token as a new report or blank line.
                        analyzer.ReportError();
                    }
                    continue;
                }
                else if (analyzer.MatchToken(Tokens.EndOfLine))
                {
                    // Blank lines between reports are skipped.
                    continue;
                }
                else
                {
                    // Anything else ends the section; the token is left for the caller.
                    break;
                }
            } // END while
        }

        // parse the report bands like form, formula, header/footer and so on
        private void ParseBands(LexAnalyzer analyzer, IParseListener listener)
        {
            // Reads one band or field per pass until a token fits none of them; that token,
            // normally END, is left for Parse.
            while (true)
            {
                // check if break
                string label;
                // ParseBreak runs first because it is what consumes an optional leading label; if
                // it matches no break or band it still hands that label back, so the FORM,
                // FORMULA, TOTAL and RUNTIME branches below can use it. At this level pageLevel is
                // true and groupVar is null, so HEADER and FOOTER become page bands.
                if (ParseBreak(analyzer, listener, true, null, out label))
                {
                    continue;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FORM))
                {
                    // FORM is handled here, not in ParseBreak, and is always a Form band with no
                    // group variable.
                    ParseBand(analyzer, listener, label, null, ReportBand.Form);
                    ParseControls(analyzer, listener);
                    // Only the Form band's END is asserted here; its line break is optional.
                    analyzer.AssertIdentToken(StandardTokenId.TK_END);
                    analyzer.MatchToken(Tokens.EndOfLine);
                    continue;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FORMULA))
                {
                    // A FORMULA line is one field, not a band: it has no body and no END, and it
                    // is reported in one listener call.
                    string pict = null;
                    string valueExpr = null;
                    string condExpr = null;
                    string thenExpr = null;
                    string elseExpr = null;
                    string comment = null;
                    // The optional parenthesized picture may be empty, but if an opening bracket
                    // is seen the closing one is required.
                    if (analyzer.MatchToken(Tokens.OpenRnd))
                    {
                        if (analyzer.MatchToken(Tokens.Picture))
                            pict = analyzer.LastMatchedToken.Text;
                        analyzer.AssertToken(Tokens.CloseRnd);
                    }
                    // VALUE, IF, THEN and ELSE each take a string parameter; a repeated keyword
                    // overwrites, and an absent one stays null.
                    while (analyzer.MatchToken(Tokens.Comma))
                    {
                        if (analyzer.MatchIdentToken(StandardTokenId.TK_VALUE))
                        {
                            valueExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_IF))
                        {
                            condExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_THEN))
                        {
                            thenExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_ELSE))
                        {
                            elseExpr = ParseStringParam(analyzer);
                        }
                    }
                    if (analyzer.MatchToken(Tokens.Comment))
                    {
                        comment = analyzer.LastMatchedToken.Text;
                    }
                    // The line break is optional, so a FORMULA at the end of input still gets
                    // reported.
                    analyzer.MatchToken(Tokens.EndOfLine);
                    listener.OnFormulaFieldParsed(label, pict, valueExpr, condExpr, thenExpr, elseExpr, comment);
                    continue;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_TOTAL))
                {
                    // TOTAL collects a picture, a USE variable, an aggregate, page-count and reset
                    // options, and a tally variable, then reports one total field.
                    string pict = null;
                    string comment = null;
                    AggregateFunction aggregateFunc = AggregateFunction.None;
                    bool showCountPages = false;
                    string useVar = null;
                    bool resetToPage = false;
                    string tallyVar = null;
                    string resetVar = null;

                    if (analyzer.MatchToken(Tokens.OpenRnd))
                    {
                        if (analyzer.MatchToken(Tokens.Picture))
                            pict = analyzer.LastMatchedToken.Text;
                        analyzer.AssertToken(Tokens.CloseRnd);
                    }
                    while (analyzer.MatchToken(Tokens.Comma))
                    {
                        if (analyzer.MatchIdentToken(StandardTokenId.TK_USE))
                        {
                            useVar = ParseUSE(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_RESET))
                        {
                            resetVar = ParseIdentParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGE))
                        {
                            // PAGE is independent of RESET: it only sets resetToPage, so both may
                            // appear on the same line.
                            resetToPage = true;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_TALLY))
                        {
                            tallyVar = ParseIdentParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGENO))
                        {
                            showCountPages = true;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_SUM))
                        {
                            // The aggregate keywords share one variable, so the last one wins: SUM
                            // followed by MAX gives AggregateFunction.Max, and with none of them
                            // the value stays None.
                            aggregateFunc = AggregateFunction.Sum;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_AVE))
                        {
                            aggregateFunc = AggregateFunction.Average;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_MAX))
                        {
                            aggregateFunc = AggregateFunction.Max;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_MIN))
                        {
                            aggregateFunc = AggregateFunction.Min;
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_CNT))
                        {
                            aggregateFunc = AggregateFunction.Count;
                        }
                    }
                    if (analyzer.MatchToken(Tokens.Comment))
                    {
                        comment = analyzer.LastMatchedToken.Text;
                    }
                    analyzer.MatchToken(Tokens.EndOfLine);
                    // The label from ParseBreak is passed here as the field's label.
                    listener.OnTotalFieldParsed(label, pict, useVar, aggregateFunc, showCountPages, comment, resetToPage, tallyVar, resetVar);
                    continue;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RUNTIME))
                {
                    // RUNTIME reads a prompted field: picture, prompt, validation, error and value
                    // expressions, and a required flag.
                    string pict = null;
                    string valueExpr = null;
                    string validExpr = null;
                    string errorExpr = null;
                    string promptExpr = null;
                    bool required = false;
                    string comment = null;

                    if (analyzer.MatchToken(Tokens.OpenRnd))
                    {
                        if (analyzer.MatchToken(Tokens.Picture))
                            pict = analyzer.LastMatchedToken.Text;

                        analyzer.AssertToken(Tokens.CloseRnd);
                    }
                    while (analyzer.MatchToken(Tokens.Comma))
                    {
                        if (analyzer.MatchIdentToken(StandardTokenId.TK_VALID))
                        {
                            validExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_VALUE))
                        {
                            valueExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_ERROR))
                        {
                            errorExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_PROMPT))
                        {
                            promptExpr = ParseStringParam(analyzer);
                        }
                        else if (analyzer.MatchIdentToken(StandardTokenId.TK_REQ))
                        {
                            // REQ takes no parameter; its presence alone sets required.
                            required = true;
                        }
                    }
                    if (analyzer.MatchToken(Tokens.Comment))
                    {
                        comment = analyzer.LastMatchedToken.Text;
                    }
                    analyzer.MatchToken(Tokens.EndOfLine);
                    // The argument order differs from the order the variables are declared in:
                    // promptExpr comes before validExpr, errorExpr and valueExpr.
                    listener.OnRuntimeFieldParsed(label, pict, promptExpr, validExpr, errorExpr, valueExpr, required, comment);
                    continue;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_GUIDE))
                {
                    // not supported, just skip
                    ParseAttribParams(analyzer);
                    // A GUIDE line and any label before it are consumed and produce no listener
                    // call.
                    analyzer.MatchToken(Tokens.EndOfLine);
                    continue;
                }
                else if (analyzer.MatchToken(Tokens.EndOfLine))
                {
                    continue;
                }
                else
                {
                    // Returns with the unknown token left in place; any label ParseBreak consumed
                    // on this pass is dropped.
                    break;
                }
            } // END while (true)
        }


        // parse the break/page structure
        private bool ParseBreak(LexAnalyzer analyzer, IParseListener listener, bool pageLevel, string groupVar, out string label)
        {
            // Returns true only when a BREAK, HEADER, DETAIL or FOOTER was consumed; a label alone
            // does not count, even though it is consumed and passed back through label.
            bool parsed = true;

            // The label is read before the keyword so one label can go with whichever item
            // follows, either here or in ParseBands.
            if (analyzer.MatchToken(Tokens.Label))
            {
                label = analyzer.LastMatchedToken.Text;
            }
            else
            {
                label = null;
            }
            // A BREAK opens a group. Its optional identifier becomes the groupVar for every band
            // nested inside, and the break itself produces no listener call.
            if (analyzer.MatchIdentToken(StandardTokenId.TK_BREAK))
            {
                string breakVar = null;
                // The brackets may hold no identifier, in which case breakVar stays null and the
                // nested bands get a null groupVar, just as at page level.
                if (analyzer.MatchToken(Tokens.OpenRnd))
                {
                    if (analyzer.MatchToken(Tokens.Ident))
                        breakVar = analyzer.LastMatchedToken.Text;
                    analyzer.AssertToken(Tokens.CloseRnd);
                }
                // The BREAK line must end right after the optional bracket; there are no break
                // attributes.
                analyzer.AssertToken(Tokens.EndOfLine);
                string lab;
                // Nested items are parsed with pageLevel false, so a HEADER inside BREAK(X)
                // becomes a GroupHeader with groupVar X. A nested BREAK passes its own identifier
                // down instead. Blank lines are skipped, and the loop stops at the first token
                // that is neither, which must be the break's END.
                while (ParseBreak(analyzer, listener, false, breakVar, out lab) || analyzer.MatchToken(Tokens.EndOfLine))
                {
                    // parse all items in the break, may be nested breaks, bands and eos'
                }
                // Only END is asserted; the line break after it is taken by the caller's loop.
                analyzer.AssertIdentToken(StandardTokenId.TK_END);
            }
            else if (analyzer.MatchIdentToken(StandardTokenId.TK_HEADER))
            {
                // HEADER and FOOTER depend on nesting: at page level they give page bands, inside
                // a break they give group bands.
                ParseBand(analyzer, listener, label, groupVar, pageLevel ? ReportBand.PageHeader : ReportBand.GroupHeader);
                ParseControls(analyzer, listener);
                analyzer.AssertIdentToken(StandardTokenId.TK_END);
                listener.OnBandParsed();
            }
            else if (analyzer.MatchIdentToken(StandardTokenId.TK_DETAIL))
            {
                // DETAIL is always ReportBand.Detail, with or without a break, but still carries
                // the enclosing break's groupVar.
                ParseBand(analyzer, listener, label, groupVar, ReportBand.Detail);
                ParseControls(analyzer, listener);
                analyzer.AssertIdentToken(StandardTokenId.TK_END);
                listener.OnBandParsed();
            }
            else if (analyzer.MatchIdentToken(StandardTokenId.TK_FOOTER))
            {
                // Each band follows the same order: attributes and OnBandParsing, the control
                // lines, END, then OnBandParsed.
                ParseBand(analyzer, listener, label, groupVar, pageLevel ? ReportBand.PageFooter : ReportBand.GroupFooter);
                ParseControls(analyzer, listener);
                analyzer.AssertIdentToken(StandardTokenId.TK_END);
                listener.OnBandParsed();
            }
            else
            {
                // Nothing after the optional label matched; the caller decides what the next token
                // is.
                parsed = false;
            }
            return parsed;
        }

        // parse the band (form, footer or detail)
        private void ParseBand(LexAnalyzer analyzer, IParseListener listener, string label, string groupVar, ReportBand bandType)
        {
            // The position is taken before any attribute is read, so the warning below points at
            // the start of the band's attribute list.
            int l = analyzer.Line;
            int c = analyzer.Column;
            try
            {
                int? color = null;
                AT at = new AT();
                FontInfo font = new FontInfo();
                int? height = null;
                bool newPage = false;
                string condExpr = null;

                // attributes
                while (analyzer.MatchToken(Tokens.Comma))
                {
                    // Band attributes work like the report header's: each comma brings one keyword
                    // and a repeated keyword overwrites.
                    if (analyzer.MatchIdentToken(StandardTokenId.TK_AT))
                    {
                        at = ParseAT(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_FONT))
                    {
                        font = ParseFONT(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_USE))
                    {
                        // USE is parsed only to move past its parameter; for bands the result is
                        // not kept.
                        ParseUSE(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINE))
                    {
                        // On a band, LINE gives the band height, unlike on the report header and
                        // on controls, where it gives a width.
                        height = ParseNumberParam(analyzer);
                    }
                    // we ignore the rest of the parameters right now
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_ALONE))
                    {
                        // ALONE is passed to the listener as newPage.
                        newPage = true;
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_ABSOLUTE))
                    {
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_FIXED))
                    {
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGEBEFORE))
                    {
                        // PAGEBEFORE, PAGEAFTER, WITHPRIOR and WITHNEXT have their numbers read
                        // and dropped, and ABSOLUTE and FIXED above are consumed with no effect.
                        ParseNumberParam(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGEAFTER))
                    {
                        ParseNumberParam(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_WITHPRIOR))
                    {
                        ParseNumberParam(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_WITHNEXT))
                    {
                        ParseNumberParam(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_COLOR))
                    {
                        color = ParseNumberParam(analyzer);
                    }
                    else if (analyzer.MatchIdentToken(StandardTokenId.TK_IF))
                    {
                        condExpr = ParseStringParam(analyzer);
                    }
                }
                // The listener is called inside the try, so an exception thrown by the listener
                // also ends in the warning below.
                listener.OnBandParsing(label, bandType, groupVar, at, font, newPage, height, color, condExpr);
            }
            catch
            {
                // Any exception while reading attributes or notifying the listener is caught here
                // and shown as a warning with the recorded position. The method then returns
                // normally, so the caller still goes on to ParseControls, the END assertion and
                // OnBandParsed.
                System.Windows.Forms.MessageBox.Show("Error on processing a band at position ("
                    + l.ToString() + "," + c.ToString() + "). The band is ignored",
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        // parse report control fields.
        private void ParseControls(LexAnalyzer analyzer, IParseListener listener)
        {
            // Each control must start a new line, so the loop is entered only after a line break
            // is matched. The first one is the break that ends the band's attribute line, which
            // ParseBand leaves unconsumed.
            bool blankLine = false;
            // blankLine lets the loop run again without another line break. For a blank line
            // followed by BOX, the first break enters the loop, nothing matches, the second break
            // sets blankLine, and the next pass, entered through the flag, finds BOX; without the
            // flag the condition would look for a third break and the loop would stop.
            while (blankLine || analyzer.MatchToken(Tokens.EndOfLine))
            {
                blankLine = false;
                // GROUP opens a nested block: its own attributes are reported first, then its
                // controls through a recursive call, then its END and OnControlGroupParsed, so the
                // listener sees the group's members between the two calls.
                if (analyzer.MatchIdentToken(StandardTokenId.TK_GROUP))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Group);
                    // The nested call returns on the first word it can't place, which must be the
                    // group's END.
                    ParseControls(analyzer, listener);
                    analyzer.AssertIdentToken(StandardTokenId.TK_END);
                    // The line break after the group's END is taken by this loop's condition on
                    // the next pass.
                    listener.OnControlGroupParsed();
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_BOX))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Box);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_CHECK))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.CheckBox);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_ELLIPSE))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Ellipse);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_IMAGE))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Image);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINE))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Line);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_VLINE))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.VLine);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LIST))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.List);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_OPTION))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Option);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RADIO))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Radio);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_STRING))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.String);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_TEXT))
                {
                    ParseControlAttribs(analyzer, listener, ReportControl.Text);
                }
                else if (analyzer.MatchToken(Tokens.EndOfLine))
                {
                    // The line break just matched both ends the blank line and starts the next
                    // one, which is why the flag is used and no further break is needed.
                    blankLine = true;
                    continue;
                }
                else
                {
                    // Any other word, typically the END of the band or group, ends the loop with
                    // that word still unconsumed.
                    break;
                }
            } // END while (blankLine || analyzer.MatchToken(Tokens.EndOfLine))
        }


        /// <summary>
        /// Reads one control's optional bracketed value and its comma-separated attributes, then
        /// makes a single OnControlParsed call. It doesn't consume the line break after the
        /// control, which ParseControls relies on.
        /// </summary>
        private void ParseControlAttribs(LexAnalyzer analyzer, IParseListener listener, ReportControl controlType)
        {
            AT at = new AT();
            FontInfo font = new FontInfo();
            string pict = null;
            string field = null;
            string text = null;
            string useVar = null;
            bool trn = false;
            AggregateFunction aggregateFunc = AggregateFunction.None;
            Alignment? align = null;
            bool showCountPages = false;
            int? color = null;
            int? bkgdColor = null;
            int? lineWidth = null;
            int? lineThickness = null;
            int? alignOffset = null;
            bool boxed = false;
            bool skip = false;
            bool resize = false;
            bool round = false;
            int? rtf = null;

            // The bracket holds at most one value, and its token type decides where it goes: a
            // string becomes text, an identifier becomes field, a picture becomes pict. Only one
            // of the three is set.
            if (analyzer.MatchToken(Tokens.OpenRnd))
            {
                if (analyzer.MatchToken(Tokens.String))
                    text = analyzer.LastMatchedToken.Text;
                else if (analyzer.MatchToken(Tokens.Ident))
                    field = analyzer.LastMatchedToken.Text;
                else if (analyzer.MatchToken(Tokens.Picture))
                    pict = analyzer.LastMatchedToken.Text;
                // A closing bracket is required once an opening one was matched, even if the
                // bracket was empty.
                analyzer.AssertToken(Tokens.CloseRnd);
            }
            // attribs
            while (analyzer.MatchToken(Tokens.Comma))
            {
                // Keywords may appear in any order, and a repeated keyword overwrites its earlier
                // value. HIDE, PAGE and FULL are consumed with no effect.
                if (analyzer.MatchIdentToken(StandardTokenId.TK_BOXED))
                {
                    boxed = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_HIDE))
                {
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGE))
                {
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_ROUND))
                {
                    round = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FULL))
                {
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_SKIP))
                {
                    // SKIP, RESIZE and TRN are bare flags with no parameter.
                    skip = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RESIZE))
                {
                    resize = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_TRN))
                {
                    trn = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_AT))
                {
                    at = ParseAT(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FONT))
                {
                    font = ParseFONT(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_BACKGROUND))
                {
                    // BACKGROUND and COLOR are two separate values, each null when absent.
                    bkgdColor = ParseNumberParam(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_COLOR))
                {
                    color = ParseNumberParam(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINEWIDTH))
                {
                    // On a control, LINEWIDTH fills lineThickness and LINE fills lineWidth, so the
                    // two keywords reach different listener arguments.
                    lineThickness = ParseNumberParam(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINE))
                {
                    lineWidth = ParseNumberParam(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FILL))
                {
                    // FILL's number is read and dropped.
                    ParseNumberParam(analyzer);
                }
                // we ignore the rest of parameters right now
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FORMAT))
                {
                    // FORMAT, FROM, LINK and, below, RESET have their parameters consumed but
                    // nothing is kept.
                    ParseAttribParams(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_FROM))
                {
                    ParseAttribParams(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LINK))
                {
                    ParseAttribParams(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_LEFT))
                {
                    // The four alignment keywords each set both the offset and the alignment, so
                    // when more than one appears the later one replaces both, for example LEFT
                    // then CENTER gives Alignment.Center with CENTER's number.
                    alignOffset = ParseNumberParam(analyzer);
                    align = Alignment.Left;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RIGHT))
                {
                    alignOffset = ParseNumberParam(analyzer);
                    align = Alignment.Right;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_CENTER))
                {
                    alignOffset = ParseNumberParam(analyzer);
                    align = Alignment.Center;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_DECIMAL))
                {
                    alignOffset = ParseNumberParam(analyzer);
                    align = Alignment.Decimal;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_CNT))
                {
                    // As in TOTAL, the last aggregate keyword wins, and without one the value
                    // stays None.
                    aggregateFunc = AggregateFunction.Count;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_SUM))
                {
                    aggregateFunc = AggregateFunction.Sum;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_MIN))
                {
                    aggregateFunc = AggregateFunction.Min;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_MAX))
                {
                    aggregateFunc = AggregateFunction.Max;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_AVE))
                {
                    aggregateFunc = AggregateFunction.Average;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_PAGENO))
                {
                    showCountPages = true;
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RESET))
                {
                    ParseAttribParams(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_USE))
                {
                    // Unlike in ParseBand, a control keeps its USE variable and passes it to the
                    // listener.
                    useVar = ParseUSE(analyzer);
                }
                else if (analyzer.MatchIdentToken(StandardTokenId.TK_RTF))
                {
                    rtf = ParseNumberParam(analyzer);
                }
            } // END while (analyzer.MatchToken(Tokens.Comma))

            // Every collected value is passed in one call; attributes not present arrive as null,
            // false, None or the default AT and FontInfo objects.
            listener.OnControlParsed(controlType, pict, field, text, useVar, at, font, lineWidth, color,
                bkgdColor, aggregateFunc, trn, align, alignOffset, boxed, rtf, skip, resize, showCountPages,
                lineThickness, round);

        }

        /// <summary>
        /// The name this handler claims.
        /// </summary>
        public override string SectionName
        {
            get { return "REPORTS"; }
        }
    } // END CLASS ReportsSectionHandler
}
