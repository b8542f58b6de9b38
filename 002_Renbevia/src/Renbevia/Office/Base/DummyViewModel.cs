using Renbevia.Core;
using System;

namespace Renbevia.Office.Base
{
  public class DummyViewModel : ViewModelBase
  {
    public DummyViewModel(Object generatingViewModel)
      : base(generatingViewModel)
    {
    }
  }
}
