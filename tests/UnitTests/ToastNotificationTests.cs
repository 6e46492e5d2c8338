using ToastNotificationControl.Enums;
using ToastNotificationControl.ViewModels;
using Xunit;

namespace UnitTests
{
    public class ToastNotificationTests
    {
        /// <summary>
        /// A value above 1 is clamped to 1.0, and a null value keeps the progress already shown.
        /// </summary>
        [Theory]
        [InlineData("0.25", 0.25)]
        [InlineData("2", 1.0)]   // a fraction above 1 shows a full bar
        [InlineData(null, 0.5)]  // the host left the value out: the one shown stays
        public void ModifyReadsTheHostsProgressValues(string progressValue, double expected)
        {
            var task = new ToastTaskVM(7, "");
            // Sets all four fields so the second Modify can show that its null arguments leave
            // them as they are.
            task.Modify("Sending", "photo.jpg", "0.5", "1 of 3");

            task.Modify(null, null, progressValue, null);

            Assert.Equal(expected, task.ProgressValue);
            Assert.Equal("Sending", task.ProgressStatus);
            Assert.Equal("1 of 3", task.ProgressNumberOf);
        }

        [Theory]
        [InlineData(DTToastTemplateType.Authorization, PageType.Auth)]
        [InlineData(DTToastTemplateType.TaskPreparation, PageType.Preparing)]
        [InlineData(DTToastTemplateType.ProgressReceive, PageType.Progress)]
        [InlineData(DTToastTemplateType.SendTaskResult, PageType.Finish)]
        public void EachTemplateHasItsPage(DTToastTemplateType type, PageType expected)
        {
            // PageType follows from Type alone.
            Assert.Equal(expected, new ToastTaskVM(1, "") { Type = type }.PageType);
        }
    }
}
