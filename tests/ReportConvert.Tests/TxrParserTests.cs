using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using ReportConvert.TxrParser;
using Xunit;

public class TxrParserTests
{
    const string Txr =
        "[LIBRARY]\r\n" +
        "  VERSION(1)\r\n" +
        "\r\n" +
        "[REPORTS]\r\n" +
        "Customers REPORT,AT(1000,1000,6000,9000)\r\n" +
        "  HEADER,AT(1000,1000,6000,500)\r\n" +
        "    STRING('Customer list'),AT(0,0,3000,200)\r\n" +
        "  END\r\n" +
        "  DETAIL,AT(1000,1500,6000,300)\r\n" +
        "    STRING(@s20),AT(0,0,2000,200),USE(CUS:Name)\r\n" +
        "  END\r\n" +
        "  END\r\n";

    /// <summary>A listener that writes down each event with its arguments.</summary>
    class Recorder : RealProxy
    {
        public readonly List<string> Events = new List<string>();

        public Recorder() : base(typeof(IParseListener)) { }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var args = new List<string>();
            foreach (object a in call.Args)
                if (a is string || a is Enum || a is int)
                    args.Add(a.ToString());
            Events.Add(call.MethodName + "(" + string.Join(",", args) + ")");
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    [Fact]
    public void SectionsOfATextLibraryBecomeListenerEvents()
    {
        var recorder = new Recorder();
        var listener = (IParseListener)recorder.GetTransparentProxy();
        var lexer = new LexAnalyzer(new StringReader(Txr));
        // the section loop of Converter.Convert
        while (!lexer.MatchToken(Tokens.EndOfFile))
        {
            if (lexer.MatchToken(Tokens.OpenSq))
            {
                lexer.AssertToken(Tokens.Ident);
                string section = lexer.LastMatchedToken.Text;
                lexer.AssertToken(Tokens.CloseSq);
                lexer.AssertToken(Tokens.EndOfLine);
                SectionManager.GetSectionHandler(section).Parse(lexer, listener);
            }
            else
                lexer.AssertToken(Tokens.EndOfLine);
        }

        Assert.Equal(new[] {
            "OnLibraryHeaderParsed(1)",
            "OnReportParsing(Customers,None)",
            "OnBandParsing(PageHeader)",
            "OnControlParsed(String,Customer list,None)",
            "OnBandParsed()",
            "OnBandParsing(Detail)",
            "OnControlParsed(String,@s20,CUS:Name,None)",
            "OnBandParsed()",
            "OnReportParsed()" }, recorder.Events);
    }
}
