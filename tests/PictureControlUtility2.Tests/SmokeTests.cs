using Xunit;

public class SmokeTests
{
    [Fact]
    public void PcuAssemblyLoads()
    {
        Assert.Equal("pcu", typeof(pcu.dotNetPTPControl).Assembly.GetName().Name);
    }
}
