/*
 * Collects NautronixAsciiDataSentence rows for a status view. The constructor hooks the strategy's
 * NewDataSentence event. Each event adds a NautronixSentenceViewModel for a matching sentence,
 * then caps the list. Disposal unhooks the handler.
 */
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Usbl.ViewModels
{
  internal class NautronixStatusViewModel : RealTimeUIViewModelBase
  {
    protected Dispatcher currentDispatcher;
    private readonly NautronixAsciiDecodeStrategy strategy;

    public NautronixStatusViewModel(NautronixAsciiDecodeStrategy strategy)
    {
      this.strategy = strategy;
      if (System.Windows.Application.Current != null)
        if (System.Windows.Application.Current.Dispatcher != null)
          currentDispatcher = System.Windows.Application.Current.Dispatcher;

      ShortName = DisplayName = "Nautronix";

      Sentences = new BindableCollection<NautronixSentenceViewModel>();
      strategy.DataSource.NewDataSentence += OnNewDataSentence;
    }

    public BindableCollection<NautronixSentenceViewModel> Sentences { get; }

    private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
    {
      // The "as" cast returns null for other sentence types, which are skipped.
      var ds = e.DataSentence as NautronixAsciiDataSentence;
      if (ds != null)
        Sentences.Add(new NautronixSentenceViewModel(ds));

      // Rows go on the end, so removing from the front keeps the 100 newest. The check also runs
      // after skipped sentences.
      while (Sentences.Count > 100)
        Sentences.RemoveAt(0);
    }

    protected override void UpdateData()
    {
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      // The check guards against a data source cleared before disposal. Without the unhook, the
      // source would keep calling this handler.
      if (strategy.DataSource != null)
        strategy.DataSource.NewDataSentence -= OnNewDataSentence;
    }
  }
}
