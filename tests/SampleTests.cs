using Xunit;

/// <summary>The TextMeshPro sample components, run as the example program shows them.</summary>
public class SampleTests
{
    [Fact]
    public void DigitValidatorAndDropdownSample()
    {
        var output = Play.Printed(() => Game.Main(new[] { "samples" }));
        Assert.Contains("a1b2 typed: \"12\", caret at 2", output);
        Assert.Contains("2 and 1 chosen: Selected values: 2 - 1", output);
        Assert.Contains("no selection: Error: Please make a selection", output);
    }
}
