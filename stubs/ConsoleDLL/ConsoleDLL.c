/*
 * Stands in here for ConsoleDLL.dll, the native console behind the studio's terminal pane; this is
 * not the maker's code. Written from how Managers/BrowserManager.cs imports it (cdecl):
 *   createShellProcess(title, workDirectory, isHide)  starts cmd.exe (hidden: no window) with its
 *       input and output on pipes, opens a websocket server on 127.0.0.1 (a free port) for the
 *       page Views\Web\Terminal\console.html and returns cmd's process handle, the key of the
 *       other calls;
 *   getConsolePort(title)                              the port of the console with that title;
 *   resetConsoleTitle(handle, title)                   gives the console a new title;
 *   closeConsole(handle)                               ends cmd (the page stays connected till it goes).
 * Text from the page is typed into cmd (UTF-8 to the OEM code page), cmd's output goes to the page
 * (OEM code page to UTF-8), one websocket text frame per read.
 *
 * Build on Windows with MinGW (DravoLio.exe looks for ConsoleDLL.dll beside itself):
 *   x86_64-w64-mingw32-gcc -shared -O2 -o ConsoleDLL.dll ConsoleDLL.c -lws2_32 -lcrypt32 -ladvapi32
 */
#define WIN32_LEAN_AND_MEAN
#include <winsock2.h>
#include <windows.h>
#include <wincrypt.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct Console {
    struct Console *next;
    wchar_t title[260];
    HANDLE process;         /* cmd.exe; handed to the caller as the console's handle */
    HANDLE input;           /* write end of cmd's standard input */
    HANDLE output;          /* read end of cmd's standard output and error */
    SOCKET listener;
    volatile SOCKET client; /* the page, INVALID_SOCKET while none is connected */
    HANDLE connected;       /* set while the page is connected */
    int port;
    volatile LONG closing;  /* closeConsole was called: the page is left connected, it goes too */
} Console;

static Console *consoles;
static CRITICAL_SECTION consolesLock;

static Console *findByHandle(HANDLE handle)
{
    Console *c;
    EnterCriticalSection(&consolesLock);
    for (c = consoles; c && c->process != handle; c = c->next);
    LeaveCriticalSection(&consolesLock);
    return c;
}

static int receiveAll(SOCKET s, char *buffer, unsigned long long length)
{
    while (length > 0) {
        int n = recv(s, buffer, length > 65536 ? 65536 : (int)length, 0);
        if (n <= 0) return 0;
        buffer += n;
        length -= n;
    }
    return 1;
}

/* Converts between code pages through UTF-16; the result is malloc'ed. */
static char *convert(const char *text, int length, UINT from, UINT to, int *resultLength)
{
    int wideLength = MultiByteToWideChar(from, 0, text, length, NULL, 0);
    wchar_t *wide = malloc((wideLength + 1) * sizeof(wchar_t));
    char *result;
    MultiByteToWideChar(from, 0, text, length, wide, wideLength);
    *resultLength = WideCharToMultiByte(to, 0, wide, wideLength, NULL, 0, NULL, NULL);
    result = malloc(*resultLength + 1);
    WideCharToMultiByte(to, 0, wide, wideLength, result, *resultLength, NULL, NULL);
    free(wide);
    return result;
}

/* Answers the page's websocket opening request (RFC 6455: SHA-1 of key + GUID, in base64). */
static int handshake(SOCKET s)
{
    char request[8192], keyText[160], accept[64], response[256], *line, *key = NULL, *end;
    int length = 0, n;
    BYTE digest[20];
    DWORD digestLength = sizeof(digest), acceptLength = sizeof(accept);
    HCRYPTPROV provider;
    HCRYPTHASH hash;

    while (length < (int)sizeof(request) - 1 && (n = recv(s, request + length, sizeof(request) - 1 - length, 0)) > 0) {
        length += n;
        request[length] = 0;
        if (strstr(request, "\r\n\r\n")) break;
    }
    if (!strstr(request, "\r\n\r\n")) return 0;
    for (line = request; line; line = (line = strstr(line, "\r\n")) ? line + 2 : NULL) {
        if (_strnicmp(line, "Sec-WebSocket-Key:", 18) == 0) {
            for (key = line + 18; *key == ' '; key++);
            end = strstr(key, "\r\n");
            while (end > key && end[-1] == ' ') end--;
            *end = 0;
            break;
        }
    }
    if (!key || strlen(key) > 100) return 0;
    sprintf(keyText, "%s258EAFA5-E914-47DA-95CA-C5AB0DC85B11", key);
    if (!CryptAcquireContext(&provider, NULL, NULL, PROV_RSA_FULL, CRYPT_VERIFYCONTEXT)) return 0;
    CryptCreateHash(provider, CALG_SHA1, 0, 0, &hash);
    CryptHashData(hash, (BYTE *)keyText, (DWORD)strlen(keyText), 0);
    CryptGetHashParam(hash, HP_HASHVAL, digest, &digestLength, 0);
    CryptDestroyHash(hash);
    CryptReleaseContext(provider, 0);
    CryptBinaryToStringA(digest, sizeof(digest), CRYPT_STRING_BASE64 | CRYPT_STRING_NOCRLF, accept, &acceptLength);
    n = sprintf(response, "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                          "Sec-WebSocket-Accept: %s\r\n\r\n", accept);
    return send(s, response, n, 0) == n;
}

/* Reads one frame from the page; returns its payload (malloc'ed, unmasked) or NULL at the end. */
static char *readFrame(SOCKET s, int *opcode, unsigned long long *length)
{
    unsigned char head[2], extended[8], mask[4] = { 0, 0, 0, 0 };
    unsigned long long i;
    char *payload;

    if (!receiveAll(s, (char *)head, 2)) return NULL;
    *opcode = head[0] & 0x0F;
    *length = head[1] & 0x7F;
    if (*length == 126) {
        if (!receiveAll(s, (char *)extended, 2)) return NULL;
        *length = ((unsigned long long)extended[0] << 8) | extended[1];
    } else if (*length == 127) {
        if (!receiveAll(s, (char *)extended, 8)) return NULL;
        for (*length = 0, i = 0; i < 8; i++) *length = (*length << 8) | extended[i];
    }
    if ((head[1] & 0x80) && !receiveAll(s, (char *)mask, 4)) return NULL;
    if (*length > 16 * 1024 * 1024 || !(payload = malloc(*length + 1))) return NULL;
    if (!receiveAll(s, payload, *length)) {
        free(payload);
        return NULL;
    }
    for (i = 0; i < *length; i++) payload[i] ^= mask[i % 4];
    return payload;
}

static void sendFrame(SOCKET s, int opcode, const char *payload, int length)
{
    unsigned char head[4];
    int headLength = 2;
    head[0] = (unsigned char)(0x80 | opcode);
    if (length < 126) {
        head[1] = (unsigned char)length;
    } else {
        /* one read is at most 4 KB of output, 12 KB as UTF-8 */
        head[1] = 126;
        head[2] = (unsigned char)(length >> 8);
        head[3] = (unsigned char)length;
        headLength = 4;
    }
    send(s, (const char *)head, headLength, 0);
    if (length > 0) send(s, payload, length, 0);
}

/* Accepts the page (again after a reload) and types what it sends into cmd. */
static DWORD WINAPI serve(LPVOID argument)
{
    Console *c = argument;
    SOCKET s;
    char *payload, *typed;
    int opcode, typedLength;
    unsigned long long length;
    DWORD written;

    while ((s = accept(c->listener, NULL, NULL)) != INVALID_SOCKET) {
        if (!handshake(s)) {
            closesocket(s);
            continue;
        }
        c->client = s;
        SetEvent(c->connected);
        while ((payload = readFrame(s, &opcode, &length)) != NULL) {
            if (opcode == 8) {
                free(payload);
                break;
            }
            if ((opcode == 0 || opcode == 1) && length > 0) {
                typed = convert(payload, (int)length, CP_UTF8, CP_OEMCP, &typedLength);
                WriteFile(c->input, typed, typedLength, &written, NULL);
                free(typed);
            }
            free(payload);
        }
        ResetEvent(c->connected);
        c->client = INVALID_SOCKET;
        closesocket(s);
    }
    return 0;
}

/* Sends cmd's output to the page while one is connected; when cmd ends by itself (exit), closes
   the page's socket, which the page reports as handleServerClose. */
static DWORD WINAPI pump(LPVOID argument)
{
    Console *c = argument;
    char buffer[4096], *text;
    DWORD read, kept = 0, whole, i;
    int textLength;
    UINT codePage = GetOEMCP();

    for (;;) {
        WaitForSingleObject(c->connected, INFINITE);
        if (!ReadFile(c->output, buffer + kept, sizeof(buffer) - kept, &read, NULL) || read == 0) break;
        read += kept;
        /* a double-byte character cut by the read waits for the next one */
        for (i = 0; i < read; i += IsDBCSLeadByteEx(codePage, (BYTE)buffer[i]) ? 2 : 1);
        whole = i > read ? read - 1 : read;
        if (whole > 0) {
            text = convert(buffer, (int)whole, codePage, CP_UTF8, &textLength);
            sendFrame(c->client, 1, text, textLength);
            free(text);
        }
        kept = read - whole;
        if (kept) buffer[0] = buffer[whole];
    }
    if (c->closing) return 0;
    closesocket(c->listener);
    if (c->client != INVALID_SOCKET) {
        sendFrame(c->client, 8, NULL, 0);
        shutdown(c->client, SD_BOTH);
    }
    return 0;
}

__declspec(dllexport) HANDLE __cdecl createShellProcess(const wchar_t *windowTitle, const wchar_t *workDirectory, BOOL isHide)
{
    SECURITY_ATTRIBUTES inherit = { sizeof(SECURITY_ATTRIBUTES), NULL, TRUE };
    STARTUPINFOW startup;
    PROCESS_INFORMATION process;
    HANDLE inputRead, outputWrite;
    wchar_t commandLine[] = L"cmd.exe";
    struct sockaddr_in address;
    int addressLength = sizeof(address);
    WSADATA data;
    Console *c = calloc(1, sizeof(Console));

    WSAStartup(MAKEWORD(2, 2), &data);
    CreatePipe(&inputRead, &c->input, &inherit, 0);
    CreatePipe(&c->output, &outputWrite, &inherit, 0);
    SetHandleInformation(c->input, HANDLE_FLAG_INHERIT, 0);
    SetHandleInformation(c->output, HANDLE_FLAG_INHERIT, 0);

    ZeroMemory(&startup, sizeof(startup));
    startup.cb = sizeof(startup);
    startup.dwFlags = STARTF_USESTDHANDLES | STARTF_USESHOWWINDOW;
    startup.wShowWindow = isHide ? SW_HIDE : SW_SHOWNORMAL;
    startup.hStdInput = inputRead;
    startup.hStdOutput = outputWrite;
    startup.hStdError = outputWrite;
    startup.lpTitle = (LPWSTR)windowTitle;
    if (!CreateProcessW(NULL, commandLine, NULL, NULL, TRUE, isHide ? CREATE_NO_WINDOW : CREATE_NEW_CONSOLE, NULL,
                        workDirectory && *workDirectory ? workDirectory : NULL, &startup, &process)) {
        CloseHandle(inputRead);
        CloseHandle(outputWrite);
        CloseHandle(c->input);
        CloseHandle(c->output);
        free(c);
        return NULL;
    }
    CloseHandle(process.hThread);
    CloseHandle(inputRead);
    CloseHandle(outputWrite);

    c->process = process.hProcess;
    c->client = INVALID_SOCKET;
    c->connected = CreateEvent(NULL, TRUE, FALSE, NULL);
    lstrcpynW(c->title, windowTitle, 260);
    c->listener = socket(AF_INET, SOCK_STREAM, IPPROTO_TCP);
    ZeroMemory(&address, sizeof(address));
    address.sin_family = AF_INET;
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    address.sin_port = 0;
    if (bind(c->listener, (struct sockaddr *)&address, sizeof(address)) == 0 && listen(c->listener, 1) == 0
        && getsockname(c->listener, (struct sockaddr *)&address, &addressLength) == 0) {
        c->port = ntohs(address.sin_port);
        CloseHandle(CreateThread(NULL, 0, serve, c, 0, NULL));
        CloseHandle(CreateThread(NULL, 0, pump, c, 0, NULL));
    }

    EnterCriticalSection(&consolesLock);
    c->next = consoles;
    consoles = c;
    LeaveCriticalSection(&consolesLock);
    return c->process;
}

__declspec(dllexport) int __cdecl getConsolePort(const char *windowTitle)
{
    wchar_t title[260];
    Console *c;
    int port = 0;
    MultiByteToWideChar(CP_ACP, 0, windowTitle, -1, title, 260);
    EnterCriticalSection(&consolesLock);
    for (c = consoles; c; c = c->next) {
        if (wcscmp(c->title, title) == 0) {
            port = c->port;
            break;
        }
    }
    LeaveCriticalSection(&consolesLock);
    return port;
}

__declspec(dllexport) BOOL __cdecl resetConsoleTitle(HANDLE windowHandle, const char *newTitle)
{
    Console *c = findByHandle(windowHandle);
    if (!c) return FALSE;
    EnterCriticalSection(&consolesLock);
    MultiByteToWideChar(CP_ACP, 0, newTitle, -1, c->title, 260);
    LeaveCriticalSection(&consolesLock);
    return TRUE;
}

__declspec(dllexport) BOOL __cdecl closeConsole(HANDLE windowHandle)
{
    Console *c = findByHandle(windowHandle);
    if (!c) return FALSE;
    c->closing = 1;
    closesocket(c->listener);
    return TerminateProcess(c->process, 0);
}

BOOL WINAPI DllMain(HINSTANCE instance, DWORD reason, LPVOID reserved)
{
    if (reason == DLL_PROCESS_ATTACH) InitializeCriticalSection(&consolesLock);
    return TRUE;
}
