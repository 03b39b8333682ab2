/*
 * Numeric property IDs for controls and report items. Values sit mostly in the 0x7C00 block, with
 * others in the 0x7A00, 0x7D00 and 0x8000 blocks. Several names share one value on purpose, so
 * both names reach the same property. Because IClaControl's indexers take an int, each member must
 * be cast to int before it is passed there.
 */
using System; using System.Diagnostics;
using Clarion;

namespace Clarion.Controls
{
    public enum EProp
    {
        nocase =            0x731D,   
        text =              0x7C00,
        type =              0x7C01,
        at =                0x7C02,
        /// <summary>
        /// xpos shares 0x7C02 with at. Enum.ToString on that value may return either name, so don't
        /// rely on the name produced for it.
        /// </summary>
        xpos =              0x7C02,
        ypos =              0x7C03,
        width =             0x7C04,
        height =            0x7C05,
        center =            0x7C06,
        centeroffset =      0x7C07,
        left =              0x7C08,
        leftoffset =        0x7C09,
        /// <summary>
        /// The leading underscore is required because decimal is a reserved C# keyword.
        /// </summary>
        _decimal =          0x7C0A,
        decimaloffset =     0x7C0B,
        right =             0x7C0C,
        rightoffset =       0x7C0D,
        font =              0x7C10,
        /// <summary>
        /// fontname shares 0x7C10 with font.
        /// </summary>
        fontname =          0x7C10,
        fontsize =          0x7C11,
        fontcolor =         0x7C12,
        fontstyle =         0x7C13,
        resize =            0x7C1A,
        mm =                0x7C1C,
        thous =             0x7C1D,
        points =            0x7C1E,
        sum =               0x7C40,
        ave =               0x7C41,
        max =               0x7C42,
        min =               0x7C43,
        cnt =               0x7C44,
        pageno =            0x7C45,
        page =              0x7C50,
        absolute =          0x7C51,
        alone =             0x7C52,
        preview =           0x7C53,
        flushpreview =      0x7C54,
        boxed =             0x7C59,
        fill =              0x7C61,
        hide =              0x7C65,
        landscape =         0x7C6C,
        pageafter =         0x7C77,
        /// <summary>
        /// pageafternum shares 0x7C77 with pageafter, but pagebeforenum has its own value, one
        /// above pagebefore.
        /// </summary>
        pageafternum =      0x7C77,
        pagebefore =        0x7C78,
        pagebeforenum =     0x7C79,
        reset =             0x7C7D,
        round =             0x7C7E,
        trn =               0x7C88,
        /// <summary>
        /// skip (0x7C81) is declared after trn (0x7C88), so declaration order is not value order.
        /// </summary>
        skip =              0x7C81,
        withnext =          0x7C8C,
        withprior =         0x7C8D,
        imagebits =         0x7C94,
        choicefeq =         0x7CAA,
        linecount =         0x7CAC,
        minwidth =          0x7CAD,
        minheight =         0x7CAE,
        maxwidth =          0x7CAF,
        maxheight =         0x7CB0,
        imageblob =         0x7CB6,
        _value =            0x7CBF,
        /// <summary>
        /// truevalue shares 0x7CBF with _value.
        /// </summary>
        truevalue =         0x7CBF,
        falsevalue =        0x7CC0,
        linewidth =         0x7CE7,
        angle =             0x7CE9,
        color =             0x7CFA,
        /// <summary>
        /// fillcolor shares 0x7CFA with color.
        /// </summary>
        fillcolor =         0x7CFA,
        selectedcolor =     0x7CFB,
        selectedfillcolor = 0x7CFC,
        /// <summary>
        /// From here, values drop into the 0x7A00 block, so code that assumes ascending values
        /// across the enum would break.
        /// </summary>
        tempnamefunc =      0x7A0C,
        use =               0x7A10,
        feq =               0x7A11,
        tiled =             0x7A16,
        centered =          0x7A17,
        printmode =         0x7A1A,
        fontcharset =       0x7A3A,
        nextpageno =        0x7A42,
        together =          0x7A46,
        useaddress =        0x7A52,
        flushpagenumfunc =  0x7A54,
        layout =            0x7A5A,
        extend =            0x7A5C,
        rtf =               0x7A5D,
        line =              0x7D08,
        tally =             0x7D09,
        /// <summary>
        /// printdocument and usemark start at 0x8000, above every other block.
        /// </summary>
        printdocument =     0x8000,
        usemark =           0x8001,
    }

}
