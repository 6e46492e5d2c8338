using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;

namespace DTClient.View.Controls
{
    /// <summary>
    /// The guide shown on the first run: its steps one by one (Next, or the right arrow key);
    /// Skip, Escape or the last step end it, and it is not shown again.
    /// </summary>
    public partial class DT10FirstRunGuide : UserControl
    {
        private static readonly int[] Steps = { 9243, 9244, 9245 };
        private int _step;

        public event Action OnFinished;

        public DT10FirstRunGuide()
        {
            InitializeComponent();
            ShowStep();
        }

        private void ShowStep()
        {
            StepText.Text = DTLocalization.GetString(Steps[_step]);
        }

        private void Next()
        {
            if (_step + 1 < Steps.Length)
            {
                _step++;
                ShowStep();
            }
            else
            {
                Finish();
            }
        }

        private void Finish()
        {
            RegistryHelper.SetValue("Config", "ApplicationFirstRun", false);
            if (OnFinished != null)
                OnFinished();
        }

        public void DT10FirstRunGuide_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Finish();
            else if (e.Key == Key.Right || e.Key == Key.Enter)
                Next();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            Next();
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            Finish();
        }
    }
}
