/* Stand-in for inpout32.dll, the Windows parallel-port driver, on machines without the port.
   Inp32 returns the byte written as hex text (e.g. 7E) in the file named by INPOUT32_FILE,
   or 0xFF when that variable is unset or the file can't be read. The address is not used. */
#include <stdio.h>
#include <stdlib.h>

short Inp32(short PortAddress)
{
    const char *path = getenv("INPOUT32_FILE");
    FILE *f;
    unsigned int value = 0xFF;

    if (path && (f = fopen(path, "r")))
    {
        if (fscanf(f, "%x", &value) != 1)
            value = 0xFF;
        fclose(f);
    }
    return (short)value;
}
