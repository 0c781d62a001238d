using Xunit;
public class SmokeTests { [Fact] public void Filter_builds() { Assert.NotNull(new TORTEZA.NSFReader.Filter()); } }
