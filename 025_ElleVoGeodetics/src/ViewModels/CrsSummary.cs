/*
 * Plain data holder that pairs an integer Code with a Name and has no logic of its own.
 */
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    public class CrsSummary
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public CrsSummary()
        {

        }
    }
}
