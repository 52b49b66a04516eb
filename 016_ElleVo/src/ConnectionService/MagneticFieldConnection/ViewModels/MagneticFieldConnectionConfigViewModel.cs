using Caliburn.Micro;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Common.Commands;
using System.Windows;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
}
