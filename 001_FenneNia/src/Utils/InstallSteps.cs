/*
 * Each Description is read by GetEnumDescription and shown as that step's progress message; values
 * start at one.
 */
using System;
using System.ComponentModel;

namespace FenneNia.Utils
{
    public enum InstallSteps
    {
        [Description("Скачивание установщика Java Runtime Environment...")]
        DownloadJavaExe = 1,
        [Description("Установка Java Runtime Environment...")]
        InstallJava,
        [Description("Установка и конфигурирование ИС «АСТАНА-1»...")]
        InstallLorlavio
    }
}
