/*
 * Round-trips a serializable class with a string and an int array through Helper.ObjectToStr and
 * StrToObject, and checks that an empty string reads back as null.
 */
using System;
using Xunit;

public class HelperTests
{
    [Serializable]
    public class SavedTable
    {
        public string name;
        public int[] chips;
    }

    [Fact]
    public void ObjectToStrAndBackGivesTheSameValues()
    {
        string text = Helper.ObjectToStr(new SavedTable { name = "Table 1", chips = new[] { 200, 400 } });

        SavedTable table = Helper.StrToObject<SavedTable>(text);

        Assert.Equal("Table 1", table.name);
        Assert.Equal(new[] { 200, 400 }, table.chips);
    }

    [Fact]
    public void StrToObjectOfAnEmptyStringIsNull()
    {
        Assert.Null(Helper.StrToObject<SavedTable>(string.Empty));
    }
}
