#pragma warning disable 1591

namespace Costura
{

  [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Costura", "1.0.0.0")]
  [System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  internal static class AssemblyLoader
  {
    [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern bool MoveFileEx(string existingFileName, string newFileName, int flags);
    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern System.IntPtr LoadLibrary(string fileName);
    public static System.Reflection.Assembly ReadExistingAssembly(string name) {
      var currentDomain = System.AppDomain.CurrentDomain;
      var assemblies = currentDomain.GetAssemblies();
      
      foreach (var assembly in assemblies)
      {
        var assemblyName = assembly.FullName.ToLowerInvariant();
        var commaIdx = assemblyName.IndexOf(',');
        
        if (commaIdx > 1)
          assemblyName = assemblyName.Substring(0, commaIdx);
        
        if (assemblyName == name)
          return assembly;
      }
      
      return null;
    }
    
    private static string tempBasePath;
    private static void CopyTo(System.IO.Stream source, System.IO.Stream destination) {
      byte[] buffer = new byte[81920];
      int read;
      while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
        destination.Write(buffer, 0, read);
    }
    private static System.IO.Stream TryFindEmbeddedStream(System.Reflection.Assembly a, string prefix, string name, params string[] exts) {
      for (var i = 0; i < exts.Length; i++)
      {
        var fileName = prefix + "." + name + exts[i];
        var stream = a.GetManifestResourceStream(fileName);
        if (stream != null) return stream;
        fileName = prefix + "." + name + exts[i] + ".zip";
        stream = a.GetManifestResourceStream(fileName);
        if (stream != null)
        {
          var memory = new System.IO.MemoryStream();
          using (var decompress = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress))
          {
            CopyTo(decompress, memory);
          }
          memory.Position = 0;
          return memory;
        }
      }
      return null;
    }
    private static byte[] ReadStream(System.IO.Stream stream) {
      byte[] buffer = new byte[stream.Length];
      stream.Read(buffer, 0, buffer.Length);
      return buffer;
    }
    public static System.Reflection.Assembly ResolveAssembly(object sender, System.ResolveEventArgs e) {
      var name = new System.Reflection.AssemblyName(e.Name).Name.ToLowerInvariant();
      
      var existing = ReadExistingAssembly(name);
      if (existing != null)
      {
        return existing;
      }
      
      var path = System.IO.Path.Combine(tempBasePath, name + ".dll");
      if (System.IO.File.Exists(path)) return System.Reflection.Assembly.LoadFile(path);
      
      path = System.IO.Path.ChangeExtension(path, "exe");
      if (System.IO.File.Exists(path)) return System.Reflection.Assembly.LoadFile(path);
      var assembly = System.Reflection.Assembly.GetExecutingAssembly();
      using (var stream = TryFindEmbeddedStream(assembly, "costura", name, new[] { ".dll", ".exe" }))
      {
        if (stream == null) return null;
        var assemblyRawBytes = ReadStream(stream);
        using (var symbolsStream = TryFindEmbeddedStream(assembly, "costura", name, new[] { ".pdb" }))
        {
          if (symbolsStream != null)
          {
            var symbolsRawBytes = ReadStream(symbolsStream);
            return System.Reflection.Assembly.Load(assemblyRawBytes, symbolsRawBytes);
          }
        }
        
        return System.Reflection.Assembly.Load(assemblyRawBytes);
      }
    }
    private static string CreateMd5Hash(string input) {
      using (var md5 = System.Security.Cryptography.MD5.Create()) {
        var inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        var hashBytes = md5.ComputeHash(inputBytes);
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < hashBytes.Length; i++)
              sb.Append(hashBytes[i].ToString("X2"));
        return sb.ToString();
      }
    }

    private static void CreateDirectory() {
      if (System.IO.Directory.Exists(tempBasePath))
      {
        try {
          System.IO.Directory.Delete(tempBasePath, true);
          System.IO.Directory.CreateDirectory(tempBasePath);
        }
        catch {
        }
      }
      else
        System.IO.Directory.CreateDirectory(tempBasePath);
      MoveFileEx(tempBasePath, null, 0x04);
    }
    private static void PreloadUnmanagedLibraries() {
      var platform = System.IntPtr.Size == 8 ? "64" : "32";
      var assembly = System.Reflection.Assembly.GetExecutingAssembly();
      
      foreach (var libName in assembly.GetManifestResourceNames())
      {
        if (!libName.StartsWith("costura" + platform + "."))
          continue;

        var assemblyName = libName.Substring(10);
        if (assemblyName.EndsWith(".zip"))
          assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);

        var path = System.IO.Path.Combine(tempBasePath, assemblyName);
        if (System.IO.File.Exists(path))
          continue;

        using (var stream = TryFindEmbeddedStream(assembly, "costura" + platform, assemblyName, new[] { "" }))
        {
          if (stream == null)
            continue;
          
          using (var file = System.IO.File.OpenWrite(path))
          {
            CopyTo(stream, file);
          }
        }
      }
      
      foreach (var libName in assembly.GetManifestResourceNames())
      {
        if (!(libName.EndsWith(".dll") || libName.EndsWith(".dll.zip")) || !libName.StartsWith("costura" + platform + "."))
          continue;
        
        var assemblyName = libName.Substring(10);
        if (assemblyName.EndsWith(".zip"))
          assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
        
        var path = System.IO.Path.Combine(tempBasePath, assemblyName);

        LoadLibrary(path);
      }
      
    }
    public static void Attach() {
      var productName = CreateMd5Hash(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
      
      var tempAppDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Costura");
      tempBasePath = System.IO.Path.Combine(tempAppDataPath, productName);
      
      CreateDirectory();
      PreloadUnmanagedLibraries();
      
      var currentDomain = System.AppDomain.CurrentDomain;
      currentDomain.AssemblyResolve += ResolveAssembly;
    }
  }
}

#pragma warning restore 1591
