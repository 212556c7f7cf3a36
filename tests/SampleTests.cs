using System;
using System.IO;
using Xunit;

/// <summary>Jobs 29 and 30: the TextMeshPro sample components, run as the example program shows them.</summary>
public class SampleTests
{
    [Fact]
    public void DigitValidatorAndDropdownSample()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Game.Main(new[] { "samples" }); }
        finally { Console.SetOut(console); }
        Assert.Contains("a1b2 typed: \"12\", caret at 2", output.ToString());
        Assert.Contains("2 and 1 chosen: Selected values: 2 - 1", output.ToString());
        Assert.Contains("no selection: Error: Please make a selection", output.ToString());
    }
}
