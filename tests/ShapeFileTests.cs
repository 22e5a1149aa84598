using ShapeFileLibrary;
using Xunit;

public class ShapeFileTests
{
    [Fact]
    public void PolygonMPartNeedsFourPointsBeforeTheNext()
    {
        var r = new SHPPolygonMRecord();
        r.AddPointM(0, 0, 1, true);
        r.AddPointM(1, 0, 1, false);
        r.AddPointM(1, 1, 1, false);
        Assert.Throws<ShapeDefinitionException>(() => r.AddPointM(0, 0, 1, true));
        r.AddPointM(0, 0, 1, false);
        r.AddPointM(5, 5, 2, true);
        Assert.Equal(new[] { 0, 4 }, r.Parts.ToArray());
    }
}
