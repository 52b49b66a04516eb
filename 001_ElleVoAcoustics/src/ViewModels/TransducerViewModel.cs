/*
 * Read-only display wrapper for a Transducer that rejects a null model at construction. It renders
 * band and type as strings and joins the power values with commas.
 */
using ElleVo.Acoustics.Models;
using System;
using System.ComponentModel;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Transducer")]
    public class TransducerViewModel
    {
        private Transducer transducer;

        public TransducerViewModel(Transducer transducer)
        {
            if (transducer == null)
            {
                throw new ArgumentNullException();
            }

            this.transducer = transducer;
        }

        public string Band => transducer.Band.ToString();

        [DisplayName("Type")]
        public string TransducerType => transducer.Type.ToString();

        public string Power => string.Join(",", transducer.Power);
    }
}
