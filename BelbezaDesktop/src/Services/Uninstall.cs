using System;
using System.IO;
using System.Windows;
using Belbeza.Core;
using Belbeza.Core.Data;
using Belbeza.Core.Hub;
using Belbeza.Core.Security;

namespace Belbeza.Desktop.Services;

/// <summary>Limpeza do painel pelo desinstalador. A pasta de dados inteira vai embora: banco, certificado
/// e identidade do aparelho.
///
/// <b>Vendas ainda na fila local não somem na remoção.</b> Nesse caso a pasta fica como está, com um aviso
/// dentro, e as vendas seguem guardadas até o mesmo usuário instalar de novo e enviá-las.</summary>
internal static class Uninstall
{
    /// <summary>
    /// Every failure is swallowed: an uninstaller must not stop on a locked file, a bad key or a
    /// busy database, so in the worst case the folder simply stays.
    /// </summary>
    public static void CleanUp()
    {
        string dir = AppInfo.DataDir;
        if (!Directory.Exists(dir))
            return;

        try
        {
            SecretStore store = new(dir, "pdv.dat");
            DeviceIdentity identity = new(store, "BELBEZA.PDV.DeviceSign", preferTpm: true);
            try
            {
                // The count runs before anything is deleted, because the key that opens the
                // database comes from the identity that Clear removes.
                if (PendingSales(identity, dir) > 0)
                {
                    File.WriteAllText(Path.Combine(dir, "LEIA-ME.txt"),
                        "Havia vendas feitas sem internet ainda não enviadas ao BELBEZA quando o app foi desinstalado.\r\nElas continuam guardadas (cifradas) nesta pasta. Instale o BELBEZA de novo neste computador, com o mesmo usuário do Windows, para enviá-las.\r\n");
                    return;
                }

                // Certificate and identity go first so their protected copies are gone even if the
                // recursive delete fails partway through.
                HubCertificate.Delete(store, "BELBEZA.Hub.Tls");
                identity.Clear();
                Directory.Delete(dir, recursive: true);
            }
            finally
            {
                (identity as IDisposable)?.Dispose();
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or System.Security.Cryptography.CryptographicException or InvalidOperationException)
        {
        }
    }

    private static int PendingSales(DeviceIdentity identity, string dir)
    {
        string file = Path.Combine(dir, "belbeza.db");
        if (!File.Exists(file))
            return 0;

        try
        {
            // The database is opened with the device key, so a different Windows user or a missing
            // identity throws here and falls into the catch, which keeps the folder.
            using var db = LocalDb.Open(file, identity.DatabaseKey());
            // The uninstaller has no UI loop to resume on, so blocking on the async count is
            // acceptable here.
            return db.OutboxCountAsync().GetAwaiter().GetResult();
        }
        catch (Exception ex) when (ex is Microsoft.Data.Sqlite.SqliteException or InvalidOperationException or IOException)
        {
            // Banco ilegível: supõe que há vendas pendentes e preserva a pasta.
            return 1;
        }
    }
}
