using System.Linq.Expressions;

namespace ElleVo.Acoustics.Models
{
}
